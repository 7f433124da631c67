using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial steps (Subview/Misc/TutorialManager), created by GameManager after GameMain loads while
/// the tutorial is not done. It lives across scenes and stays registered while inactive.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public Text textMessage;

    // The steps that src reacts to, in order: the shipyard (10-18), deploying the new ship (20-26),
    // its first voyage (56-58) and the last word (64).
    static readonly int[] steps = { 0, 10, 16, 18, 20, 22, 24, 26, 56, 58, 64 };

    void Awake()
    {
        g.tutorial_mgr = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        UpdateView();
    }

    void OnDestroy()
    {
        if (g.tutorial_mgr == this)
            g.tutorial_mgr = null;
    }

    void UpdateView()
    {
        textMessage.text = g.sub_lang.getString(string.Format("tutorial_{0}", g.gl.TutorialIdx));
    }

    // Also the popup's next button.
    public void updateNextTutorial()
    {
        int next = System.Array.IndexOf(steps, g.gl.TutorialIdx) + 1;

        if (next > 0 && next < steps.Length)
        {
            g.gl.TutorialIdx = steps[next];
            UpdateView();
        }
        else
        {
            g.gl.TutorialOn = false;
            g.gl.TutorialDone = true;
            g.game_mgr.RequestTutorialDone();
            Destroy(gameObject);
        }
    }
}
