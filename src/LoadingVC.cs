using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen blocker while the login runs (Subview/Misc/LoadingVC). Login destroys it.
/// </summary>
public class LoadingVC : MonoBehaviour
{
    public Image imageBackground;

    public void Init(bool show_background_img)
    {
        imageBackground.gameObject.SetActive(show_background_img);
    }
}
