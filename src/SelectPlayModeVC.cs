using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The play mode of a new account (Subview/Title/SelectPlayModeVC), opened by Login after login_ok:
/// mode 0 (PLAY_MODE.FREE) or 1. The choice goes to the server, then the login runs again.
/// </summary>
public class SelectPlayModeVC : NetworkObject
{
    public Text[] textPlayMode;

    void Start()
    {
        for (int i = 0; i < textPlayMode.Length; i++)
            textPlayMode[i].text = g.sub_lang.getString("play_mode_" + i);
    }

    public void OnSelectPlayMode(int mode)
    {
        string body = string.Format("{0}` {1}` {2}", mode, g.gl.UserID, g.gl.Passwd);
        RequestToServer("login/select_play_mode.php", body);
    }

    protected override void ResponseFromServer(string content)
    {
        if (content.Equals("select_play_mode_ok"))
        {
            Destroy(gameObject);
            g.game_mgr.RequestLogin();
        }
        else
        {
            ShowNetworkErrorMessage(content);
        }
    }
}
