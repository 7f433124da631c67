using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Title screen, the Title scene's object named "TitleVC": Login finds it by that name and sends it
/// LoadRegisterNicknameVC and UpdateView. The first Title of a run starts the login; a later Title
/// comes from GameManager.LogOut, which starts a relogin itself, and otherwise waits for a touch.
/// </summary>
public class TitleVC : MonoBehaviour
{
    public Text textVersion;
    public Text textUserID;

    static int start_count;

    IEnumerator Start()
    {
        UpdateView();

        if (start_count++ > 0)
            yield break;

        // One frame, so that GameManager.Start has found its Login.
        yield return null;
        g.game_mgr.RequestLogin();
    }

    public void UpdateView()
    {
        textVersion.text = "v" + Global.BundleVersion;
        textUserID.text = PlayerPrefs.GetString("CHECK_USER_ID");
    }

    // The whole screen is the button; LoadingVC and the message boxes cover it while a login runs.
    public void OnTouchStart()
    {
        g.game_mgr.RequestLogin();
    }

    public void LoadRegisterNicknameVC(bool show_social)
    {
        RegisterNicknameVC vc = Instantiate(Resources.Load<GameObject>("Subview/Title/RegisterNicknameVC")).GetComponent<RegisterNicknameVC>();

        vc.AddRegisterDoneListener(OnRegisterNicknameDone);
        vc.InitView(show_social ? 1 : 0);
    }

    void OnRegisterNicknameDone(string nickname)
    {
        UpdateView();
        g.game_mgr.RequestLogin();
    }
}
