using System;
using UnityEngine;

/// <summary>
/// Tutorial steps (Subview/Misc/TutorialManager), created by GameManager after GameMain loads while
/// the tutorial is not done. It lives across scenes and stays registered while inactive.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    void Awake()
    {
        g.tutorial_mgr = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (g.tutorial_mgr == this)
            g.tutorial_mgr = null;
    }

    public void updateNextTutorial()
    {
        throw new NotImplementedException();
    }
}
