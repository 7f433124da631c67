/*
 * Plays the startup logo: the background fades from black to white over 0.5 s, the logo fades in
 * over 1.5 s, and after a 0.8 s pause the Title scene loads.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CompanyLogoVC : MonoBehaviour {

    public Image imageBackground;
    public Image imageLogo;

    void Awake()
    {
        imageBackground.color = Color.black;
        imageLogo.color = new Color(1f, 1f, 1f, 0f);
        DG.Tweening.Sequence sequence = DOTween.Sequence();
        sequence
     .Append(imageBackground.DOColor(Color.white, 0.5f))
     .Append(imageLogo.DOFade(1f, 1.5f))
     .AppendInterval(0.8f)
     .AppendCallback(LoadTitle);
    }

    void LoadTitle()
    {
        SceneManager.LoadScene("Title");
    }
}
