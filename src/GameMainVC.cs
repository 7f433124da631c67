/*
 * Drives the main in-game screen: the bottom, upper and setting buttons; counters for anchored
 * ships, open bids and long-term contracts; a sliding banner of other companies' news; and
 * countdowns for channel end and play-time charge. Awake stores the instance in the shared g
 * holder and builds the view once. Other code then calls the public Update and Show methods as
 * state in g.gl changes. Most button handlers instantiate subview prefabs from Resources, and many
 * register them with the game manager and call StopTimer. Two server requests return through
 * ResponseFromServer, keyed by the REQUEST enum, and message-box results return through
 * CloseMessage_Ok and CloseMessage_Cancel, keyed by message index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using DG.Tweening;

public class GameMainVC : NetworkObject
{
	public GameMainManager gm_mgr;
	public CameraManager camera_mgr;
	public ShipList ship_list;
	public ShipSimple ship_simple;
	public PortSimpleInfo port_simple_info;

	public Button[] buttonBottom;
	public Button buttonWithdraw;

	public Text textUserNews;
	public Text textUnregularAnchorShipNum;
	public Text textRegularAnchorShipNum;
	public Text textChannelEndTime;
	public Text textPlayTimeChargeTime;

	public GameObject objBiddingNumBg;
	public GameObject objLongContractNumBg;

	public Text[] textBottomButtons;

	public Image imageSettingBg;
	public Animator animatorSettingBg;

	public GameObject objNewAnnounce;
	public GameObject objNewReport;
	public GameObject objNewNews;
	public GameObject objNewMail;
	public GameObject objNewLicense;
	public RectTransform rectTrUserNews;

	public Sprite[] spriteSetting;

	/// <summary>
	/// Toggled only by OnTouchSetting; HideSettingButtons reads it so that closing an already
	/// closed panel does nothing.
	/// </summary>
	private bool is_setting_visible = false;

	private RectTransform rect_tr_text_user_news;
	/// <summary>
	/// Resting anchored position of the news text, captured once in Awake; each banner item starts
	/// from it, so it must be read before any tween moves the text.
	/// </summary>
	private Vector2 original_text_user_news_pos;

	/// <summary>
	/// Static, so the report mark's state outlives this component; InitView reads it to restore the
	/// mark and ShowNewReportMark is its only writer here.
	/// </summary>
	public static bool is_new_report = false;

	/// <summary>
	/// Values are cast to int and passed as the request index to RequestToServer, then matched
	/// again in ResponseFromServer.
	/// </summary>
	enum REQUEST
	{
		UPDATE_REGULAR_OPERATION,
		WITHDRAW_FROM_CHANNEL,
	};

	void Awake()
	{
		// With no global state, nothing is registered or initialised, and g.game_main_vc stays as
		// it was.
		if (g.gl == null)
			return;

		g.game_main_vc = this;

		// Captured before UpdateUserNews runs below, because that method positions the text
		// relative to this value.
		rect_tr_text_user_news = textUserNews.rectTransform;
		original_text_user_news_pos = rect_tr_text_user_news.anchoredPosition;

		InitView();
		UpdateView();
		UpdateUserNews();
		UpdateChannelEndTime();
		UpdateBiddingAndLongContractNum();
		UpdatePlayTimeChargeTime();

		if (g.gl.TutorialOn)
			CheckTutorial();

		if (g.gl.IsGameEnd)
			DisableButtonsForEnding();
	}

	void OnDestroy()
	{
		// Clears the shared reference so callers checking g.game_main_vc don't reach a destroyed
		// view.
		g.game_main_vc = null;
	}

	private void InitView()
	{
		// 하단버튼들 초기화
		textBottomButtons[0].text = g.sub_lang.getString("regular_list");
		textBottomButtons[1].text = g.sub_lang.getString("buy_ship");
		textBottomButtons[2].text = g.sub_lang.getString("report");
		textBottomButtons[3].text = g.sub_lang.getString("news");
		textBottomButtons[4].text = g.sub_lang.getString("store");
		textBottomButtons[5].text = g.sub_lang.getString("bidding_list_simple");

		// 새소식 표시
		UpdateNewMark();

		//보고서 새소식
		ShowNewReportMark(is_new_report);

		// 채널 종료 시간 보이기
		if (g.gl.ChannelEndTime > 0 && g.gl.CurrentServerTime < g.gl.ChannelEndTime)
			textChannelEndTime.transform.parent.gameObject.SetActive(true);
		else
			textChannelEndTime.transform.parent.gameObject.SetActive(false);

		// 플레이 시간 과금 끝나는 시간 보이기
		if (g.gl.CurrentTime >= g.gl.ChannelProceedTime && g.gl.CurrentTime < g.gl.PlayEndTime)
			textPlayTimeChargeTime.transform.parent.gameObject.SetActive(true);
		else
			textPlayTimeChargeTime.transform.parent.gameObject.SetActive(false);

		// The withdraw button exists only after the game has ended; at that point Awake also
		// disables bottom buttons 4 and 5.
		if (g.gl.IsGameEnd)
		{
			buttonWithdraw.gameObject.SetActive(true);
			buttonWithdraw.GetComponentInChildren<Text>().text = g.sub_lang.getString("withdraw");
		}
		else
			buttonWithdraw.gameObject.SetActive(false);
	}

	public void UpdateView()
	{
		// Buttons 0 and 5 (long-term contracts and charter bidding) appear only at license level 2
		// or higher.
		bool board = g.gl.User.license >= 2;

		buttonBottom[0].gameObject.SetActive(board);
		buttonBottom[5].gameObject.SetActive(board);
	}

	public void UpdateShipList()
	{
		ship_list.UpdateScrollView();

		int unregular_anchor_ship_num = 0;
		int regular_anchor_ship_num = 0;

		// Only the first ship_num entries are read; ships with status 0 are counted, split by
		// whether regular_operation is zero or not.
		for (int i=0 ; i<g.gl.User.ship_num ; ++i)
		{
			if (g.gl.UserShip[i].status == 0)
			{
				if (g.gl.UserShip[i].regular_operation == 0)
					++unregular_anchor_ship_num;
				else
					++regular_anchor_ship_num;
			}
		}

		textUnregularAnchorShipNum.text = unregular_anchor_ship_num.ToString();
		textRegularAnchorShipNum.text = regular_anchor_ship_num.ToString();
	}

	public void HightShipUnitOnShipList(int ship_idx)
	{
		ship_list.HighlightShipUnit(ship_idx);
	}

	public void CancelSelectionOnShipList()
	{
		ship_list.CancelSelection();
	}

	public void ShowShipSimple(bool show)
	{
		if (show)
		{
			// Reads the selected index from global state, so callers must set SelectedShipIdx
			// before showing.
			ship_simple.UpdateView(g.gl.SelectedShipIdx);
			ship_simple.UpdatePosition();
		}

		ship_simple.gameObject.SetActive(show);
	}

	public void ShowPortSimpleInfo(bool show)
	{
		if (show)
		{
			port_simple_info.UpdateView(g.gl.SelectedPortIdx);
			port_simple_info.UpdatePosition();
		}
	
		port_simple_info.gameObject.SetActive(show);
	}

	public void UpdateShipSimple(int ship_idx)
	{
		// Skips the refresh while the panel is hidden; ShowShipSimple refreshes it on the next
		// show.
		if (ship_simple.gameObject.activeSelf)
			ship_simple.UpdateView(ship_idx);
	}

	public void UpdateNewMark()
	{
		objNewAnnounce.SetActive(g.gl.IsNewNotice || g.gl.IsNewAlarm);
		objNewNews.SetActive(g.gl.IsNewNews);
		objNewMail.SetActive(g.gl.IsNewMail);
		objNewLicense.SetActive(g.gl.IsNewLicense);
	}

	public void UpdateUserNews()
	{
		if (g.gl.UserNews.Count <= 0)
		{
			rectTrUserNews.gameObject.SetActive(false);
		}
		else
		{
			rectTrUserNews.gameObject.SetActive(true);

			// Peeks rather than dequeues: the item stays at the head until the slide-out sequence
			// finishes and OnCompleteUpdateUserNews removes it.
			Global.user_news user_news = g.gl.UserNews.Peek();

			string news_text = string.Empty;

			if (user_news.news_idx == 1)	// 새로운 선박을 발주
			{
				int ship_idx = user_news.args[0];
				int ship_type = g.gl.ShipInfo[ship_idx].type;

				news_text = string.Format(g.sub_lang.getString("user_news_new_ship"),
					user_news.company_name,
					Currency.currency(g.gl.ShipInfo[ship_idx].dwt),
					g.sub_lang.getString("ship_type_" + ship_type));
			}
			else if (user_news.news_idx == 2)	// 지점을 개설
			{
				int port_idx = user_news.args[0];

				news_text = string.Format(g.sub_lang.getString("user_news_open_branch"),
					user_news.company_name,
					g.gl.PortInfo[port_idx].name);
			}
			else if (user_news.news_idx == 3)	// 지단을 사들였다
			{
				int port_idx = user_news.args[0];

				news_text = string.Format(g.sub_lang.getString("user_news_buy_port"),
					user_news.company_name,
					g.gl.PortInfo[port_idx].name);
			}
			else if (user_news.news_idx == 4)	// 면허취득
			{
				int license = user_news.args[0];
				int ship_type;

				// Maps license 0 to type 0 and licenses 1 and 2 both to type 1, then 3 to 2, and
				// so on.
				if (license > 1)
					ship_type = license - 1;
				else
					ship_type = license;

				news_text = string.Format(g.sub_lang.getString("user_news_get_license"),
					user_news.company_name,
					g.sub_lang.getString("ship_type_" + ship_type));
			}
			else if (user_news.news_idx == 5)
			{
				news_text = string.Format(g.sub_lang.getString("user_news_regular_operation_license"),
					user_news.company_name);
			}

			// A news_idx outside 1 to 5 leaves the text empty, but the banner still runs its full
			// cycle.
			textUserNews.text = news_text;

			// Stops a scroll left from the previous item so it cannot keep moving the text after
			// the new position is set.
			rect_tr_text_user_news.DOKill();

			// Text that fits stays still. Longer text starts half the banner width to the right,
			// waits 1.5 s, then scrolls over 14 s until it sits its width plus 10 units left of
			// the rest position.
			if (textUserNews.preferredWidth < textUserNews.rectTransform.sizeDelta.x)
			{
				rect_tr_text_user_news.anchoredPosition = original_text_user_news_pos;
			}
			else
			{
				rect_tr_text_user_news.anchoredPosition = original_text_user_news_pos + new Vector2(rectTrUserNews.sizeDelta.x*0.5f, 0.0f);

				float dest_pos = original_text_user_news_pos.x;
				dest_pos -= (textUserNews.preferredWidth + 10.0f);

				float duration = 14.0f;

				rect_tr_text_user_news.DOAnchorPosX(dest_pos, duration).SetDelay(1.5f);
			}

			rectTrUserNews.DOKill();

			Vector2 hidden_pos = rectTrUserNews.anchoredPosition;
			// Parks the banner below its anchor by its own height plus 10 units, so it starts out
			// of view.
			hidden_pos.y = -rectTrUserNews.sizeDelta.y - 10.0f;
			rectTrUserNews.anchoredPosition = hidden_pos;

			Sequence sequence = DOTween.Sequence();
			// Waits 1 s, slides up to y 0 in 0.5 s, holds 5 s and slides back down. Completion
			// then advances the queue, so one sequence runs per news item.
			sequence.AppendInterval(1.0f).Append(rectTrUserNews.DOAnchorPosY(0.0f, 0.5f)).AppendInterval(5.0f)
				.Append(rectTrUserNews.DOAnchorPosY(hidden_pos.y, 0.5f)).OnComplete(OnCompleteUpdateUserNews);
		}
	}

	public void UpdateBiddingAndLongContractNum()
	{
		int bidding_num = 0;
		int long_contract_num = 0;

		for (int i=0 ; i<g.gl.ContractBidNum ; ++i)
		{
			// A bid counts while it is not won, its end time is still after server time and its
			// price is positive.
			if (g.gl.ContractBid[i].win == 0 && g.gl.ContractBid[i].bid_end_time > g.gl.CurrentServerTime &&
				g.gl.ContractBid[i].bid_price > 0)
			{
				++bidding_num;
			}
		}

		for (int i=0 ; i<g.gl.UserLongContractNum ; ++i)
		{
			// Contracts with status 0 or 1 are counted.
			if (g.gl.UserLongContract[i].status <= 1)
				++long_contract_num;
		}

		if (bidding_num == 0)
		{
			objBiddingNumBg.SetActive(false);
		}
		else
		{
			objBiddingNumBg.SetActive(true);

			Text text = objBiddingNumBg.GetComponentInChildren<Text>();
			text.text = bidding_num.ToString();
		}

		if (long_contract_num == 0)
		{
			objLongContractNumBg.SetActive(false);
		}
		else
		{
			objLongContractNumBg.SetActive(true);

			Text text = objLongContractNumBg.GetComponentInChildren<Text>();
			text.text = long_contract_num.ToString();
		}
	}

	void OnCompleteUpdateUserNews()
	{
		// Removes the item just shown, then recurses through UpdateUserNews until the queue is
		// empty.
		g.gl.UserNews.Dequeue();

		if (g.gl.UserNews.Count > 0)
			UpdateUserNews();
	}

	public void ShowNewReportMark(bool show)
	{
		is_new_report = show;
		objNewReport.SetActive(show);
	}

	private void LoadBuyShipScene()
	{
		SceneManager.LoadScene("BuyShip");
	}

	private void RequestToUpdateRegularOperation()
	{
		// Fields are joined by a backtick and a space, in this order: request ID, current game
		// time, user ID, password.
		string content = Global.GetRequestID() + "` ";
		content += g.gl.CurrentTime + "` ";
		content += g.gl.UserID + "` " + g.gl.Passwd;

		RequestToServer("ship/update_regular_operation.php", content, true, (int)REQUEST.UPDATE_REGULAR_OPERATION);
	}

	public bool IsPortSimpleInfoActive()
	{
		return port_simple_info.gameObject.activeSelf;
	}

	private void CheckTutorial()
	{
		// Entering this screen advances the tutorial only when it sits at step 20, 56 or 64.
		if (g.gl.TutorialIdx == 20 || g.gl.TutorialIdx == 56 || g.gl.TutorialIdx == 64)
			g.tutorial_mgr.updateNextTutorial();
	}

	public void HideSettingButtons()
	{
		if (is_setting_visible)
			OnTouchSetting();
	}

	public void UpdateChannelEndTime()
	{
		// This branch only hides; the label is shown only by InitView, whose test lacks the
		// PlayMode check, so Awake's call here hides it again when PlayMode is not 0.
		if (g.gl.ChannelEndTime > 0 && g.gl.CurrentServerTime < g.gl.ChannelEndTime && g.gl.PlayMode == 0)
		{
			// For example, 93784 s gives 1 day, 7384 s left gives 2 hours, and 93784 % 3600 = 184
			// gives 3 minutes. Taking the minutes from the hour remainder works because a day
			// holds whole hours.
			int diff_seconds = (int)DateFunc.getTimeInterval(g.gl.CurrentServerTime, g.gl.ChannelEndTime);

			int seconds_per_day = 3600*24;
			int seconds_per_hour = 3600;
			int seconds_per_minute = 60;

			int days = diff_seconds / seconds_per_day;
			int hours = (diff_seconds % seconds_per_day) / seconds_per_hour;
			int minutes = (diff_seconds % seconds_per_hour) / seconds_per_minute;

			if (days > 0)
				textChannelEndTime.text = string.Format("{0} : {1}{2} {3}{4} {5}{6}", g.sub_lang.getString("game_end"),
					days, g.sub_lang.getString("day2"), hours, g.sub_lang.getString("hour"), minutes, g.sub_lang.getString("minute"));
			else if (hours > 0)
				textChannelEndTime.text = string.Format("{0} : {1}{2} {3}{4}", g.sub_lang.getString("game_end"),
					hours, g.sub_lang.getString("hour"), minutes, g.sub_lang.getString("minute"));
			else
				textChannelEndTime.text = string.Format("{0} : {1}{2}", g.sub_lang.getString("game_end"),
					minutes, g.sub_lang.getString("minute"));
		}
		else
			textChannelEndTime.transform.parent.gameObject.SetActive(false);
	}

	public void UpdatePlayTimeChargeTime()
	{
		if (g.gl.CurrentTime >= g.gl.ChannelProceedTime && g.gl.CurrentTime < g.gl.PlayEndTime && g.gl.PlayMode == 0)
		{
			textPlayTimeChargeTime.transform.parent.gameObject.SetActive(true);

			// Reads digit pairs from the packed value: 153000 gives hours 15 and minutes 30.
			long hours = (g.gl.CurrentServerTime / 10000) % 100;
			long minutes = (g.gl.CurrentServerTime / 100) % 100;

			// Shows the time left in the current two-unit charge window. With an odd upper value
			// (15) and minute 30 it shows "00:30"; with an even one (14) and minute 30 it shows
			// "01:30"; minute 0 gives "01:00" or "02:00".
			long minutes_left = (2 - (hours % 2)) * 60 - minutes;
			textPlayTimeChargeTime.text = string.Format("{0:00}:{1:00}", minutes_left / 60, minutes_left % 60);
		}
		else
			textPlayTimeChargeTime.transform.parent.gameObject.SetActive(false);
	}

	private void DisableButtonsForEnding()
	{
		SetGui.SetButtonDisable(buttonBottom[4]);
		SetGui.SetButtonDisable(buttonBottom[5]);
	}

	public void OnZoomOut()
	{
		camera_mgr.ZoomOut();
	}

	public void OnShowShipList(bool show)
	{
		ship_list.ShowList(show);
	}

	public void OnLoadShipDetail1VC()
	{
		g.gl.PlayEffect(SFX.OPEN_WINDOW);

		GameObject obj = Instantiate(Resources.Load<GameObject>("Subview/GameMain/ShipDetail1VC"));
		ShipDetail1VC ship_detail_1_vc = obj.GetComponent<ShipDetail1VC>();
		ship_detail_1_vc.Load();
	}

	public void OnHideShipSimple()
	{
		g.gl.PlayEffect(SFX.NORMAL_BUTTON);
		ShowShipSimple(false);
	}

	/// <summary>
	/// Index 1 asks the server to update regular operations before the ship-buying scene can load.
	/// If the game timer is running, message box 40 asks first.
	/// </summary>
	public void OnTouchBottomButton(int idx)
	{
		if (idx == 0)		// 장기계약 리스트
		{
			g.gl.LongTermContractListByPort = false;
			Instantiate(Resources.Load<GameObject>("Subview/Port/LongTermContractListVC"));
		}
		else if (idx == 1)	// 선박구매
		{
			// 정기항로개설 조건 체크
			if (GameTimer.GetGameSpeed() == 0)
				RequestToUpdateRegularOperation();
			else
				ShowMessageBox(3, 40);
		}
		else if (idx == 2)	// 업무보고
		{
			ShowNewReportMark(false);
			Instantiate(Resources.Load<GameObject>("Subview/GameMain/ReportVC"));
		}
		else if (idx == 3)	// 시황&신보
		{
			// Stores CurrentTime with its last two digits dropped (12345678 becomes 123456),
			// unlike the alarm check, which stores the full value.
			PlayerPrefs.SetInt("CHECK_NEWS_DATE", g.gl.CurrentTime / 100);

			g.gl.IsNewNews = false;
			UpdateNewMark();

			Instantiate(Resources.Load<GameObject>("Subview/GameMain/NewsVC"));
		}
		else if (idx == 4)	// 상점
		{
			g.game_mgr.LoadInAppVC(-1);
		}
		else if (idx == 5)	// 용선경매
		{
			g.gl.BiddingListByPort = false;
			Instantiate(Resources.Load<GameObject>("Subview/Port/BiddingListVC"));
		}
	}

	protected override void CloseMessage_Ok(int message_index)
	{
		base.CloseMessage_Ok(message_index);

		// Message 20 is the exit confirmation raised by setting button 3.
		if (message_index == 20)
		{
			g.game_timer.UpdatePlayTimeAndExit();
		}
		else if (message_index == 40)
		{
			// Confirming message 40 stops the timer and sends the same request the bottom button
			// sends when the game speed is already 0.
			g.game_timer.StopTimer(0);
			RequestToUpdateRegularOperation();
		}
	}

	protected override void CloseMessage_Cancel(int message_index)
	{
		base.CloseMessage_Cancel(message_index);

		// Passes the same -1 id that OnTouchSettingButton added before showing message 20.
		if (message_index == 20)
			g.game_mgr.OnSubviewClose(-1, true);
	}

	public void OnTouchUpperButton(int idx)
	{
		if (idx == 0)	// 랭킹
		{
			GameObject obj = Instantiate(Resources.Load<GameObject>("Subview/GameMain/RankVC"));
			// Each upper subview is registered with the game manager by instance ID, and the timer
			// is stopped while it is open.
			g.game_mgr.AddSubviewId(obj.GetInstanceID());
			g.game_timer.StopTimer(0);
		}
		else if (idx == 1)	// 알림
		{
			PlayerPrefs.SetInt("CHECK_ALARM_DATE", g.gl.CurrentTime);
			g.gl.IsNewAlarm = false;
			g.gl.IsNewNotice = false;
			UpdateNewMark();

			GameObject obj = Instantiate(Resources.Load<GameObject>("Subview/GameMain/AlarmVC"));
			g.game_mgr.AddSubviewId(obj.GetInstanceID());
			g.game_timer.StopTimer(0);
		}
		else if (idx == 2)	// 메일
		{
			g.gl.IsNewMail = false;
			UpdateNewMark();

			GameObject obj = Instantiate(Resources.Load<GameObject>("Subview/Mail/MailVC"));
			g.game_mgr.AddSubviewId(obj.GetInstanceID());
			g.game_timer.StopTimer(0);
		}
	}

	public void OnTouchSetting()
	{
		is_setting_visible = !is_setting_visible;

		if (is_setting_visible)
			g.gl.PlayEffect(SFX.SLIDING_WINDOW);

		// Sprite 0 is used while open and sprite 1 while closed.
		int sprite_idx = is_setting_visible ? 0 : 1;
		imageSettingBg.sprite = spriteSetting[sprite_idx];

		// Clearing both triggers first keeps a trigger left from a quick earlier toggle from
		// firing after the new one.
		animatorSettingBg.ResetTrigger("Close");
		animatorSettingBg.ResetTrigger("Show");

		if (is_setting_visible)
			animatorSettingBg.SetTrigger("Show");
		else
			animatorSettingBg.SetTrigger("Close");
	}

	public void OnTouchSettingButton(int idx)
	{
		if (idx == 0)	// 회사 프로필
		{
			g.gl.PlayEffect(SFX.OPEN_WINDOW);

			GameObject obj = Instantiate(Resources.Load<GameObject>("Subview/Option/CompanyProfile"));
			g.game_mgr.AddSubviewId(obj.GetInstanceID());
			g.game_timer.StopTimer(0);
		}
		else if (idx == 1)	// 설정
		{
			g.gl.PlayEffect(SFX.OPEN_WINDOW);

			GameObject obj = Instantiate(Resources.Load<GameObject>("Subview/Option/OptionVC"));
			g.game_mgr.AddSubviewId(obj.GetInstanceID());
			g.game_timer.StopTimer(0);
		}
		else if (idx == 2)	// 이용자 정보
		{
			g.gl.PlayEffect(SFX.OPEN_WINDOW);

			GameObject obj = Instantiate(Resources.Load<GameObject>("Subview/Option/UserProfileVC"));
			g.game_mgr.AddSubviewId(obj.GetInstanceID());
			g.game_timer.StopTimer(0);
		}
		else if (idx == 3)	// 게임종료
		{
			ShowMessageBox(3, 20);
			// A -1 id is registered because the message box is not a subview with its own
			// instance.
			g.game_mgr.AddSubviewId(-1);	// pause
			g.game_timer.StopTimer(0);
		}
	}

	public void OnGoPort()
	{
		g.gl.PlayEffect(SFX.SHIP_PORT_SELECT);
		g.game_mgr.GoPort();
	}

	public void OnWithdrawFromChannel()
	{
		GameObject obj = Instantiate(Resources.Load<GameObject>("SubView/Misc/DoubleConfirmMessageVC"));
		DoubleConfirmMessageVC ref_vc = obj.GetComponent<DoubleConfirmMessageVC>();
		ref_vc.UpdateView((int)DoubleConfirmMessageVC.TYPE.LOGOUT);
		// Withdrawal takes two steps: this dialog's confirm calls
		// OnConfirmFromDoubleConfirmMessage, which sends the request, and ResponseFromServer
		// finishes the logout.
		ref_vc.AddCofirmListener(OnConfirmFromDoubleConfirmMessage);
	}

	public void OnConfirmFromDoubleConfirmMessage()
	{
		// Fields are joined by a backtick and a space: change type, user ID, password.
		string content = ((int)Global.CHANGE_USER_INFO_TYPE.LOGOUT_BUY_MIDDLE).ToString() + "` ";
		content += g.gl.UserID + "` ";
		content += g.gl.Passwd;

		RequestToServer("change_user_info/remove_userinfo_in_channel_1.php", content, true, (int)REQUEST.WITHDRAW_FROM_CHANNEL);
	}

	/// <summary>
	/// Success is an exact match on a fixed reply string; any other content is passed to
	/// ShowNetworkErrorMessage.
	/// </summary>
	protected override void ResponseFromServer(string content, int request_idx)
	{
		if (request_idx == (int)REQUEST.UPDATE_REGULAR_OPERATION)
		{
			if (content.Equals("update_regular_operation_ok"))
				LoadBuyShipScene();
			else
				ShowNetworkErrorMessage(content);
		}
		else if (request_idx == (int)REQUEST.WITHDRAW_FROM_CHANNEL)
		{
			if (content.Equals("remove_userinfo_in_channel_ok"))
			{
				// Local data is reset before LogOut is called.
				g.game_mgr.ResetLocalData();
				g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.REMOVE_USREINFO);
			}
			else
				ShowNetworkErrorMessage(content);
		}
	}
}
