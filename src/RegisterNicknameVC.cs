/*
 * Sends the trimmed name to the server and acts on its reply. With mode 3 it posts a
 * backtick-separated body holding the selected ship's idx and the stored credentials; any other
 * mode posts the bare name. request_idx records which request was sent so that ResponseFromServer
 * parses the reply the right way. On success it updates the stored credentials or the ship name,
 * passes the name to the listeners added through AddRegisterDoneListener, and closes the box.
 * InitView sets the mode, so it must run before OnConfirm.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Name entry (Subview/Title/RegisterNicknameVC). Modes 0 and 1 (1: a social account is signed in)
/// register the player's nickname at Title; mode 3 renames the selected ship. The name is the text
/// of textNickname, the entry field's text, read when OK is pressed (OnConfirm).
/// </summary>
public class RegisterNicknameVC : NetworkObject
{
    public Text textTitle;
    public Text textNickname;
    public Text textButtonOk;

    int mode;
    string nickname;
    UnityAction<string> register_done;

    enum REQUEST
    {
        REGISTER_NICKNAME,
        CHANGE_SHIP_NAME,
    }

    REQUEST request_idx;

    public void InitView(int _mode)
    {
        mode = _mode;

        textTitle.text = g.sub_lang.getString(mode == 3 ? "change_ship_name" : "register_nickname");
        textNickname.text = string.Empty;
        textButtonOk.text = g.sub_lang.getString("ok");
    }

    public void AddRegisterDoneListener(UnityAction<string> listener)
    {
        register_done += listener;
    }

    public void OnConfirm()
    {
        nickname = textNickname.text.Trim();
        // A blank or whitespace-only entry stops here, and no request is sent.
        if (nickname.Length == 0)
        {
            ShowMessageBox(1, 3);
            return;
        }

        if (mode == 3)
        {
            request_idx = REQUEST.CHANGE_SHIP_NAME;
            string body = string.Format("{0}` {1}` {2}` {3}` {4}` {5}", Global.GetRequestID(), g.gl.UserShip[g.gl.SelectedShipIdx].idx, nickname, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
            RequestToServer("ship/change_ship_name.php", body);
        }
        else
        {
            request_idx = REQUEST.REGISTER_NICKNAME;
            RequestToServer("login/register_nickname.php", nickname);
        }
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }

    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.REGISTER_NICKNAME)
        {
            // The reply is split on "` ". For example, "A` B` register_nickname_ok" gives three
            // fields: data[0] is the new user ID, data[1] is the password, and the last field is
            // the status.
            string[] data = Regex.Split(content, "` ");
            if (data[data.Length - 1].Equals("register_nickname_ok"))
            {
                g.gl.UserID = data[0];
                g.gl.Passwd = data[1];
                // Writing these to PlayerPrefs and saving keeps the new credentials after the app
                // closes.
                PlayerPrefs.SetString("CHECK_USER_ID", g.gl.UserID);
                PlayerPrefs.SetString("CHECK_USER_PW", g.gl.Passwd);
                PlayerPrefs.Save();

                RegisterDone();
            }
            else if (content.Equals("exist_nickname"))
            {
                ShowMessageBox(1, 4);
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == REQUEST.CHANGE_SHIP_NAME)
        {
            if (content.Equals("change_ship_name_ok"))
            {
                // The local ship name changes only after the server confirms.
                g.gl.UserShip[g.gl.SelectedShipIdx].name = nickname;
                RegisterDone();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
    }

    void RegisterDone()
    {
        // The listeners get the name before the box is destroyed. If none were added, the box just
        // closes.
        if (register_done != null)
            register_done(nickname);
        Destroy(gameObject);
    }
}
