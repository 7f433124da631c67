using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The intro of a new company (Subview/Title/IntroVC), opened in the Headquarter scene once the
/// headquarters are chosen. Next starts the five-step load (GameManager.NextFromIntroVC).
/// </summary>
public class IntroVC : MonoBehaviour
{
    public Text textIntro;
    public Text textButtonNext;

    void Start()
    {
        textIntro.text = g.sub_lang.getString("intro");
        textButtonNext.text = g.sub_lang.getString("next");
    }

    public void OnNext()
    {
        g.game_mgr.NextFromIntroVC();
    }
}
