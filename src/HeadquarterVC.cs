/*
 * Opens WorldMapVC in headquarter mode, asks the server which ports are open and how many users
 * each one has, and then waits for the user to touch a port and confirm it. request_idx records
 * which of the two requests is in flight, so that ResponseFromServer can check the reply against
 * it. A successful registration closes the map and opens IntroVC.
 */
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The Headquarter scene (after login_ok_ch_co): the world map in SELECT_HEADQUARTER with the open
/// ports and their users from the server; the confirmed port becomes the company's main port, then
/// the intro opens.
/// </summary>
public class HeadquarterVC : NetworkObject
{
    enum REQUEST
    {
        LOAD_PORT_USER_NUM,
        REGISTER_HEADQUARTER,
    }

    /// <summary>
    /// Set before each RequestToServer; a reply is accepted only when its success token matches
    /// this request.
    /// </summary>
    REQUEST request_idx;
    WorldMapVC map_vc;
    int[] port_user_num = new int[Global.PortNum];
    /// <summary>
    /// Stays -1 until a port is touched, and OnConfirm ignores confirmations until then.
    /// </summary>
    int selected_port = -1;

    void Start()
    {
        map_vc = Instantiate(Resources.Load<GameObject>("Subview/Misc/WorldMapVC")).GetComponent<WorldMapVC>();
        map_vc.Init(WorldMapVC.MAP_MODE.SELECT_HEADQUARTER);
        map_vc.AddTouchPortListener(OnTouchPort);
        map_vc.AddTouchConfirmListener(OnConfirm);

        request_idx = REQUEST.LOAD_PORT_USER_NUM;
        // Fields are joined by "` ", the same separator ResponseFromServer splits replies on.
        RequestToServer("login/load_port_user_num.php", string.Format("{0}` {1}", g.gl.UserID, g.gl.Passwd));
    }

    void OnTouchPort(int port_idx)
    {
        selected_port = port_idx;
        // Before the first reply arrives, every port shows 0 users.
        map_vc.UpdateUserNum(port_user_num[port_idx]);
    }

    void OnConfirm()
    {
        if (selected_port < 0)
            return;

        request_idx = REQUEST.REGISTER_HEADQUARTER;
        string body = string.Format("{0}` {1}` {2}", selected_port, g.gl.UserID, g.gl.Passwd);
        RequestToServer("login/register_headquarter.php", body);
    }

    protected override void ResponseFromServer(string content)
    {
        string[] split_content = Regex.Split(content, "` ");

        // The success token is the last field of the reply.
        if (request_idx == REQUEST.LOAD_PORT_USER_NUM && split_content[split_content.Length - 1].Equals("load_port_user_num_ok"))
        {
            // n, then n × (port, users there): the open ports.
            int i = 0;
            // Example: "2` 5` 30` 7` 12` load_port_user_num_ok" opens ports 5 and 7, with 30 and
            // 12 users.
            int port_num = int.Parse(split_content[i++]);
            for (int j = 0; j < port_num; j++)
            {
                int port_index = int.Parse(split_content[i++]);
                g.gl.PortInfo[port_index].exist = 1;
                port_user_num[port_index] = int.Parse(split_content[i++]);
            }
            // The dots are drawn only after the exist flags have been set.
            map_vc.InitPortDots();
        }
        else if (request_idx == REQUEST.REGISTER_HEADQUARTER && content.Equals("register_headquarter_ok"))
        {
            map_vc.Close();
            Instantiate(Resources.Load<GameObject>("Subview/Title/IntroVC"));
        }
        else
        {
            // Any other reply ends up here, including a success token for the other request.
            ShowNetworkErrorMessage(content);
        }
    }
}
