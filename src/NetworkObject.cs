/*
 * Base for components that talk to the server. RequestToServer can show a connecting overlay and
 * starts a coroutine that posts the encoded body to Global.IP plus the path, retrying failed
 * attempts. It then sends the reply text or error to the overridable handlers. A request index of
 * -1 selects the one-argument overloads; any other value is passed through to the two-argument
 * ones. The overlay field is shared, so overlapping requests use one overlay, and the first to
 * finish closes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NetworkObject : BaseObject
{
    public const float Default_Timeout = 10f;
    const int WWW_MaxRetryCount = 5;

    GameObject connecting_vc;
    float www_timeout = Default_Timeout;

    /// <summary>
    /// The coroutine reads this value on each frame, so it also affects requests already running.
    /// </summary>
    public void SetTimeout(float timeout)
    {
        www_timeout = timeout;
    }

    IEnumerator Request(int _request_idx, string php_path, string body)
    {
        string url = Global.IP + php_path;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
        headers.Add("User-Agent", "ShipTycoon");

        string encoded_data = TGlib.TGEncode.Encode(body);
        // The encoded body travels as the value of the "weltarel" form field.
        string data = "weltarel=" + encoded_data;

        WWW www = null;
        // Up to five attempts with a 0.1 s wait after each failure, including the last. With the
        // 10 s default and no response at all, the error arrives after about 5 × (10 + 0.1) = 50.5
        // s.
        for (int retry = 0; retry < WWW_MaxRetryCount; ++retry)
        {
            float start_time = Time.time;
            bool failed = false;
            // Disposes the previous failed attempt before starting a new one.
            if (www != null)
                www.Dispose();
            www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(data), headers);

            while (!failed && !www.isDone)
            {
                // 응답이 전혀 없는 상태로 제한 시간을 넘기면 실패 처리
                if (www.progress <= float.Epsilon && Time.time - start_time > www_timeout)
                {
                    if (www != null)
                    {
                        www.Dispose();
                        www = null;
                    }
                    failed = true;
                    break;
                }
                yield return null;
            }

            // A timed-out attempt leaves www null, and a finished one can still carry an error;
            // both count as failed.
            if (www == null || !string.IsNullOrEmpty(www.error))
            {
                failed = true;
            }

            if (failed)
            {
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                break;
            }
        }

        // Closes the overlay whatever the outcome, before any handler runs.
        CloseConnectingVC();

        if (www == null || !string.IsNullOrEmpty(www.error))
        {
            // A null www can only come from a timeout on the last attempt, so it is reported with
            // a fixed message.
            string error = (www == null) ? "The request timed out" : www.error;
            if (_request_idx >= 0)
                ResponseErrorFromServer(error, _request_idx);
            else
                ResponseErrorFromServer(error);
        }
        else
        {
            string content = www.text;
            // A userinfo_mismatch reply goes to the error handler on the Title scene; elsewhere it
            // logs the user out as a duplicate login, and no response handler runs.
            if (content.Equals("userinfo_mismatch"))
            {
                if (SceneManager.GetActiveScene().name.Equals("Title"))
                {
                    if (_request_idx >= 0)
                        ResponseErrorFromServer(content, _request_idx);
                    else
                        ResponseErrorFromServer(content);
                }
                else
                {
                    g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.DUPLICATE_LOGIN);
                }
            }
            else if (_request_idx >= 0)
            {
                ResponseFromServer(content, _request_idx);
            }
            else
            {
                ResponseFromServer(content);
            }
        }

        if (www != null)
            www.Dispose();
    }

    protected void RequestToServer(string php_file, string body, bool showConnectingVC = true, int _request_idx = -1)
    {
        if (showConnectingVC)
        {
            LoadConnectingVC();
        }
        StartCoroutine(Request(_request_idx, php_file, body));
    }

    protected virtual void ResponseFromServer(string content, int _request_idx)
    {
    }

    protected virtual void ResponseFromServer(string content)
    {
    }

    protected virtual void ResponseErrorFromServer(string error)
    {
        ShowNotConnectedMessage(error);
    }

    protected virtual void ResponseErrorFromServer(string error, int _request_idx)
    {
        ShowNotConnectedMessage(error);
    }

    protected virtual void ShowNetworkErrorMessage(string error)
    {
        string message = string.Format("[{0}]", error);
        ShowMessageBox(1, 0, message, false);
    }

    protected virtual void ShowNotConnectedMessage(string error, bool change_view = false)
    {
        string message = string.Format("[{0}]", error);
        ShowMessageBox(1, 1, message, change_view);
    }

    /// <summary>
    /// Creates the overlay only if none exists, so a second request does not stack another one.
    /// </summary>
    void LoadConnectingVC()
    {
        if (connecting_vc == null)
        {
            connecting_vc = Instantiate(Resources.Load<GameObject>("Subview/Misc/ConnectingVC"));
        }
    }

    void CloseConnectingVC()
    {
        if (connecting_vc != null)
        {
            Destroy(connecting_vc);
            connecting_vc = null;
        }
    }
}
