/*
 * Shows alarms and notices from g.gl in a window with two tabbed scroll lists, one AlarmListUnit
 * row per alarm. Start registers the window in g.alarm_vc before the lists are built, and rows
 * read spriteEvent through that reference. GetOrder sorts the list for the current _selected_frame
 * in place, newest date first, and returns identity indices, so row i always shows list entry i. A
 * row finds its long contract, or for message 7 its ship, by matching arg[0] against idx. Detail
 * opens a contract detail window; delete removes the alarm locally and, for most message types,
 * also tells the server.
 */
using System;

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Text.RegularExpressions;

public class AlarmListUnit : ScrollViewUnit
{
    public Image imageEvent;
    public Text textDate;
    public Text textMessageTitle;

    public Image imageItem;
    public Text textItem;
    public Image imagePortFrom;
    public Text textPortFrom;
    public Image imagePortTo;
    public Text textPortTo;
    public Text textShipName;

    public Button buttonDetail;
    public Button buttonDelete;

    int _detail_array_idx;


    public override void UpdateUnit(int _main_idx)
    {
        main_idx = _main_idx;
        // Message indexes 2 and 4 share sprite 2, so spriteEvent[4] is never shown.
        if (g.gl.Alarm[_main_idx].msg_index == 2 || g.gl.Alarm[_main_idx].msg_index == 4)
        {
            imageEvent.sprite = g.alarm_vc.spriteEvent[2];
        }
        else
        {
            imageEvent.sprite = g.alarm_vc.spriteEvent[g.gl.Alarm[_main_idx].msg_index];
        }
        // Splits the packed date by integer division, e.g. 3051200 gives 3051200 / 1000000 = 3 and
        // 51200 / 10000 = 5, shown as "3.5".
        textDate.text = string.Format("{0}.{1}", g.gl.Alarm[_main_idx].date / 1000000, (g.gl.Alarm[_main_idx].date % 1000000) / 10000);


        textMessageTitle.text = string.Format("{0}", g.sub_lang.getString(string.Format("alarm_{0}", g.gl.Alarm[_main_idx].msg_index)));

        // -1 until found: the contract or ship may be gone (deleted, sold) while its alarm stays.
        this._detail_array_idx = -1;
        if (g.gl.Alarm[_main_idx].msg_index != 7)
        {
            for (int i = 0; i < g.gl.UserLongContractNum; ++i)
            {
                // A linear scan over the first UserLongContractNum entries; the first matching idx
                // wins.
                if (g.gl.UserLongContract[i].idx == g.gl.Alarm[_main_idx].arg[0])
                {
                    this._detail_array_idx = i;
                    break;
                }
            }

            if (this._detail_array_idx < 0)
            {
                // Shows the alarm alone, with nothing of a contract that is gone and no detail.
                imageItem.gameObject.SetActive(false);
                textItem.text = textPortFrom.text = textPortTo.text = textShipName.text = string.Empty;
                buttonDetail.gameObject.SetActive(false);
                return;
            }

            imageItem.gameObject.SetActive(true);
            imageItem.sprite = g.gl.ContractItemSmall[g.gl.UserLongContract[_detail_array_idx].item];
            textItem.text = g.sub_lang.getString(string.Format("item_{0}", g.gl.UserLongContract[_detail_array_idx].item));
            imagePortFrom.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[_detail_array_idx].port_from].country_idx);
            imagePortTo.sprite = g.gl.GetNationalFlagSprite(g.gl.PortInfo[g.gl.UserLongContract[_detail_array_idx].port_to].country_idx);
            textPortFrom.text = g.gl.PortInfo[g.gl.UserLongContract[_detail_array_idx].port_from].name;
            textPortTo.text = g.gl.PortInfo[g.gl.UserLongContract[_detail_array_idx].port_to].name;
			// Contract rows carry no ship text, so the field is cleared rather than left as it
			// was.
			textShipName.text = string.Empty;
        }
        else
        {
            // Message 7 refers to a ship, so arg[0] is matched against UserShip idx instead of a
            // contract.
            for (int i = 0; i < g.gl.User.ship_num; ++i)
            {
                if (g.gl.UserShip[i].idx == g.gl.Alarm[_main_idx].arg[0])
                {
                    this._detail_array_idx = i;
                    break;
                }
            }

            imageItem.gameObject.SetActive(false);
      // The localized template gets the ship name as {0} and its destination port name as {1}; if
      // no ship matches, the line stays empty.
      textShipName.text = (_detail_array_idx < 0) ? string.Empty : string.Format(g.sub_lang.getString(string.Format("alarm_msg_{0}", g.gl.Alarm[_main_idx].msg_index)), g.gl.UserShip[_detail_array_idx].name, g.gl.PortInfo[g.gl.UserShip[_detail_array_idx].port[(int)REGION.DEST]].name);
        }

        // Message 7 rows have no contract to open, so their detail button is hidden.
        if (g.gl.Alarm[_main_idx].msg_index == 7)
        {
            buttonDetail.gameObject.SetActive(false);
        }
        else
        {
            buttonDetail.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Passes the UserLongContract array index found in UpdateUnit, not the alarm index; the button
    /// is hidden whenever that index is -1.
    /// </summary>
    public void OnDetailUnit()
    {
        (unit_controller as AlarmVC).DetailAlarmUnit(_detail_array_idx);
    }

    public void OnDeleteUnit()
    {
        (unit_controller as AlarmVC).DeleteAlarmUnit(main_idx);
    }

    public override void Selected(bool selected)
    {
        base.Selected(selected);
    }
}

public class AlarmVC : NetworkObject
{
    public Button buttonAlarm;
    public Text textButtonAlarm;
    public Button buttonNotice;
    public Text textButtonNotice;
    public Image imageNewNotice;

    public GameObject frameAlarm;
    public GameObject frameNotice;

    public ScrollViewController scrollViewAlarm;
    public ScrollViewController scrollViewNotice;

    public Sprite[] spriteEvent;
    public Sprite[] spriteButton;

    int sort_by = 0;
    int _selected_frame;

    enum REQUEST
    {
        DELETE_ALARM,
    }

    REQUEST request_idx;

    void Start()
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        g.alarm_vc = this;
        setLang();
        init();
        checkNewNotice();
    }

    /// <summary>
    /// _selected_frame is switched to 0 and then 1 only so GetOrder sorts the alarm list and then
    /// the notice list for each scroll view. The notice sort also leaves Notice[0] as the newest
    /// notice, which checkNewNotice relies on.
    /// </summary>
    void init()
    {
        // when alarm / notice page initialization selected_frame should be set to 0
        _selected_frame = 0; // when init

        Debug.Log("msg? : " + g.gl.Alarm.Count);
        scrollViewAlarm.Init(this, 12, g.gl.Alarm.Count, GetOrder());
        _selected_frame = 1;
        scrollViewNotice.Init(this, 12, g.gl.Notice.Count, GetOrder());
    }

    #region 초기화
    void setLang()
    {
        textButtonAlarm.text = g.sub_lang.getString("alarm");// "알람";
        textButtonNotice.text = g.sub_lang.getString("notice");// "공지사항";
    }

    void checkNewNotice()
    {
        // NOTICE_DATE holds the date of the newest notice already seen; the default "0" makes any
        // real notice count as new.
        long local_notice_date = long.Parse(PlayerPrefs.GetString("NOTICE_DATE", "0"));
        if (g.gl.Notice.Count > 0)
        {
            if (local_notice_date < g.gl.Notice[0].date)
            {
                updateList(1);
                // Saving the date means the notice tab opens on its own and the badge shows only
                // once for each newer notice.
                PlayerPrefs.SetString("NOTICE_DATE", g.gl.Notice[0].date.ToString());
                imageNewNotice.gameObject.SetActive(true);
            }
            else
            {
                updateList(0);
                imageNewNotice.gameObject.SetActive(false);
            }
        }
        else
        {
            updateList(0);
            imageNewNotice.gameObject.SetActive(false);
        }
    }
    #endregion

    #region 업데이트
    /// <summary>
    /// Values other than 0 and 1 still store _selected_frame but change no tab. spriteButton[1]
    /// marks the active tab and spriteButton[0] the inactive one.
    /// </summary>
    public void updateList(int _selected)
    {
        _selected_frame = _selected;
        if (_selected_frame == 0)
        {
            buttonAlarm.image.sprite = spriteButton[1];
            buttonNotice.image.sprite = spriteButton[0];
            frameAlarm.SetActive(true);
            frameNotice.SetActive(false);
            scrollViewAlarm.SetItemOrder(GetOrder());
            scrollViewAlarm.UpdateScrollView();
        }
        else if (_selected_frame == 1)
        {
            buttonAlarm.image.sprite = spriteButton[0];
            buttonNotice.image.sprite = spriteButton[1];
            frameAlarm.SetActive(false);
            frameNotice.SetActive(true);
            scrollViewNotice.SetItemOrder(GetOrder());
            scrollViewNotice.UpdateScrollView();
        }
    }

    public void OnTab(int btn_idx)
    {
        g.gl.PlayEffect(SFX.TAB);
        updateList(btn_idx);
    }

    int[] GetOrder()
    {
        int[] arr;
        if (_selected_frame == 0) // alarm
        {
            arr = new int[g.gl.Alarm.Count];
            // sort
            g.gl.Alarm.Sort((x, y) =>
            {
                if (x.date > y.date)
                    return -1;
                else if (x.date < y.date)
                    return +1;
                else
                    return 0;
            });

            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = i;
            }
        }
        else
        {
            arr = new int[g.gl.Notice.Count];
            // sort
            g.gl.Notice.Sort((x, y) =>
            {
                if (x.date > y.date)
                    return -1;
                else if (x.date < y.date)
                    return +1;
                else
                    return 0;
            });

            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = i;
            }
        }
        return arr;
    }
    #endregion

    #region 상세보기 및 삭제하기
    /// <summary>
    /// Stores the contract array index in g.gl.LongTermContractIdxByAlarm before Load runs, and
    /// draws the new window one sorting order above this one.
    /// </summary>
    public void DetailAlarmUnit(int detail_idx)
    {
        g.gl.LongTermContractIdxByAlarm = detail_idx;
        GameObject long_term_contract_detail_vc_go = Instantiate(Resources.Load<GameObject>("Subview/Port/LongTermContractDetailVC"));
        long_term_contract_detail_vc_go.GetComponent<Canvas>().sortingOrder = this.GetComponent<Canvas>().sortingOrder + 1;
        LongTermContractDetailVC long_term_contract_detail_vc = long_term_contract_detail_vc_go.GetComponent<LongTermContractDetailVC>();
        long_term_contract_detail_vc.Load();
    }

    public void DeleteAlarmUnit(int main_idx)
    {
        // The two contract warnings (not started, not enough) are only removed locally; every
        // other type is also deleted on the server.
        if (g.gl.Alarm[main_idx].msg_index != (int)MESSAGE_INDEX.NEW_ALARM.LONG_CONTRACT_NOT_START && g.gl.Alarm[main_idx].msg_index != (int)MESSAGE_INDEX.NEW_ALARM.LONG_CONTRACT_NOT_ENOUGH)
        {
            request_idx = REQUEST.DELETE_ALARM;
            // Fields are joined with "` ". The body reads the alarm's msg_index and arg[0], so it
            // must be built before RemoveAt below.
            string body = string.Format("{0}` {1}` {2}` {3}` {4}` {5}", Global.GetRequestID(), g.gl.Alarm[main_idx].msg_index,
                g.gl.Alarm[main_idx].arg[0], g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
            // No connecting overlay is shown, and the alarm is removed without waiting for the
            // reply.
            RequestToServer("info/delete_alarm.php", body, false);
        }

        g.gl.Alarm.RemoveAt(main_idx);
        scrollViewAlarm.SetItemOrder(GetOrder());
        scrollViewAlarm.UpdateScrollView();
    }
    #endregion

    #region
    /// <summary>
    /// Overrides the single-argument handler because RequestToServer was called without a request
    /// index. A failed reply only shows an error; the alarm stays removed locally.
    /// </summary>
    protected override void ResponseFromServer(string content)
    {
        switch (request_idx)
        {
            case REQUEST.DELETE_ALARM:
                {
                    string[] data = Regex.Split(content, "` ");
                    // Success is judged only by the last "` "-separated token being
                    // delete_alarm_ok.
                    if (data[data.Length-1].Equals("delete_alarm_ok") == false)
                    {
                        ShowNetworkErrorMessage(content);
                    }
                }
                break;
        }
    }

    #endregion

    /// <summary>
    /// Clears g.alarm_vc before destroying, so nothing keeps using the destroyed window through the
    /// registry.
    /// </summary>
    public void OnClose()
    {
        g.alarm_vc = null;
        g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
        Destroy(gameObject);
    }
}
