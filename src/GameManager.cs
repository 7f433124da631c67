/*
 * Acts as the single session controller that survives scene loads. On launch it signs in to the
 * social platform, starts the version check and moves the player into the main game scene. It also
 * runs a one-second coroutine that advances the server clock and drives periodic checks for mail,
 * bid deadlines, maintenance and channel end. Requests go out through the inherited
 * RequestToServer, and replies return through ResponseFromServer or ResponseErrorFromServer,
 * tagged by the private REQUEST enum. Replies are backtick-space separated fields that are read in
 * a fixed order into the shared g.gl state. Open subviews register their instance ids so the game
 * timer resumes only after the last one closes.
 */
using UnityEngine;
using System;//ICustomFormatter
using System.Collections;//IEnumerator
using System.Collections.Generic;//Dictionary
using System.Text.RegularExpressions;//Regex
using UnityEngine.UI;
using UnityEngine.SceneManagement;//scene 전환이 AsyncLoadScene은 안돌아 가는 현상 있음..
using Vectrosity;

public class GameManager : NetworkObject {
    /// <summary>
    /// Server time at which the maintenance notice appears. CheckMaintenanceTime compares it for
    /// exact equality with CurrentServerTime on each tick, and every CHECK_MESSAGE reply overwrites
    /// it.
    /// </summary>
    private long maintenance_time;
    /// <summary>
    /// Write-only from outside: other code can set the maintenance moment, but only this class
    /// reads it.
    /// </summary>
    public long MaintenanceTime
    {
        set { maintenance_time = value; }
    }
    /// <summary>
    /// Shown by ShowStartingPopup only when above float.Epsilon, then reset to zero there.
    /// InitSetting also clears it before every login.
    /// </summary>
    public float SkippedDays { get; set; }

    Login login;
    WaitForSeconds server_timer_duration;
    /// <summary>
    /// Set by LogOut for RELOGIN. OnSceneLoaded clears it before calling RequestLogin(true), so
    /// each relogin starts the login flow once.
    /// </summary>
    bool re_login = false;
    GameObject inapp_vc;
    /// <summary>
    /// Instance ids of open subviews. Cleared on every scene load, because the views of the
    /// previous scene no longer exist.
    /// </summary>
    List<int> subview_ids;
    string server_version;
	/// <summary>
	/// Counts seconds inside ServerTimer and wraps back to 0 after 119, giving a 120-second cycle.
	/// </summary>
	int mail_timer;
	/// <summary>
	/// Second within each 120-second cycle at which mail is checked. The integer Random.Range
	/// excludes its upper bound, so the value lies in 20..119 and always matches mail_timer once
	/// per cycle. For example, offset 45 triggers checks at seconds 45, 165, 285 and so on.
	/// </summary>
	int mail_check_time_offset;
    GameObject quit_vc;
    /// <summary>
    /// Static, so it persists across scene loads; Awake uses it to keep only the first instance
    /// alive.
    /// </summary>
    static int awake_count;
	/// <summary>
	/// Static so it can be read without an instance; it is set only through SetFileDirectory.
	/// </summary>
	public static string file_directory = null;

    /// <summary>
    /// The first instance is kept alive across scene changes and registered as g.game_mgr. Any
    /// later instance destroys itself and returns before registering, so the sceneLoaded handler is
    /// subscribed only once.
    /// </summary>
    void Awake() {
		if (awake_count > 0) {
			Destroy (gameObject);
			return;
		}
        DontDestroyOnLoad(gameObject);
		awake_count++;
        g.game_mgr = this;
        subview_ids = new List<int>();
        NotificationManager.Initialize();
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// Expects a Login component on the same GameObject. The first version check is tagged
    /// CHECK_SERVER_0; if it fails, ResponseErrorFromServer retries once against another address as
    /// CHECK_SERVER_1.
    /// </summary>
    void Start () {
        login = GetComponent<Login>();
        // ServerTimer yields this same object every second.
        server_timer_duration = new WaitForSeconds(1f);       //한번만 생성하면 됨
        mail_timer = 0;
        mail_check_time_offset = UnityEngine.Random.Range(20, 120);
        g.gl.PlayBGM((int)BGM.TITLE, false);
		AuthenticateSocial();
		RequestToServer("login/check_version.php", "", true, (int)REQUEST.CHECK_SERVER_0);
	}

    void OnDestroy() {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Escape toggles the quit dialog: the first press creates it, and the next press destroys it.
    /// </summary>
    void Update() {
        if(Input.GetKeyDown(KeyCode.Escape)) {
            if(quit_vc == null) {
                quit_vc = Instantiate(Resources.Load("Subview/Misc/QuitVC", typeof(GameObject))) as GameObject;
            } else {
                Destroy(quit_vc);
            }
        }
    }

	/// <summary>
	/// When pausing outside the Title scene and outside an in-app purchase, stores the wall-clock
	/// seconds and schedules a local notification. On resume it cancels notifications and forces a
	/// relogin if more than 5 seconds passed. For example, a pause at 1000 and resume at 1006 gives
	/// 6, so it relogs; a resume at 1005 does not. A pause during a purchase never triggers a
	/// relogin.
	/// </summary>
	void OnApplicationPause (bool pause){
        string scene_name = SceneManager.GetActiveScene().name;

        if (pause) {
			if (scene_name.Equals("Title") == false && g.gl.IsInAppPurchase == false) {
				PlayerPrefs.SetString ("BACKGROUND_TIME", UnixTimeNow().ToString());
				NotificationManager.addLocalNotification();
			}
		} else {
			NotificationManager.cancelLocalNotification();
			if (scene_name.Equals("Title") == false && g.gl.IsInAppPurchase == false) {
                // If nothing was stored, the default "0" makes the difference the whole epoch
                // time, so a relogin follows.
                long prev_time = long.Parse(PlayerPrefs.GetString("BACKGROUND_TIME", "0"));
                long cur_time = UnixTimeNow();
                if (cur_time - prev_time > 5){
                        LogOut(LOGOUT_TYPE.RELOGIN);
				}
			}
		}
	}

    /// <summary>
    /// Runs on every scene load. A relogin restarts only after the Title scene is loaded, and only
    /// when LogOut set re_login.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        subview_ids.Clear();
        if (scene.name.Equals("Title") && re_login == true) {
            re_login = false;
            RequestLogin(true);
        }
    }

    /// <summary>
    /// Resets camera and static UI flags so a new login does not inherit state from the previous
    /// session.
    /// </summary>
    void InitSetting() {
        CameraManager.InitCameraTransform();
        PortSimpleInfo.saved_active = false;
        GameMainVC.is_new_report = false;
        SkippedDays = 0;
    }

    public void RequestLogin(bool re_login = false) {
        InitSetting();
        login.CheckVersion(re_login);
    }

    public void StartGame() {
        StartCoroutine("StartGame_Coroutine");
    }

    /// <summary>
    /// Name textures are captured first, then contract warnings are added and the main scene is
    /// loaded. After that exactly one branch runs: the tutorial, the game-complete view, or the
    /// starting popups. The branch is chosen in that priority by TutorialDone and IsGameEnd.
    /// </summary>
    IEnumerator StartGame_Coroutine() {
        // Waits until every missing or outdated name texture has been rendered before the main
        // scene is loaded.
        yield return StartCoroutine(CheckNameTexture());

        if (g.gl.PlayMode == 1)
            CheckNewPort();

        AddLongContractWarningAlarm();
        LoadGameMainScene(0);
        yield return new AsyncOperation();
        StartServerTimer();     //load game main scene 다음에 시작 해야함..

        if (!g.gl.TutorialDone) {
            g.gl.TutorialOn = true;
            g.gl.TutorialIdx = 0;
            Instantiate(Resources.Load("Subview/Misc/TutorialManager", typeof(GameObject)));
        }else if (g.gl.IsGameEnd) {
            g.gl.TutorialOn = false;
            Instantiate(Resources.Load("Subview/GameMain/GameCompleteVC", typeof(GameObject)));
        } else {
            g.gl.TutorialOn = false;
            // These flags are consumed one at a time by ShowStartingPopup, which clears each one
            // as its message is shown.
            show_bankrupt_caution = g.gl.User.company_cash < 0;
            // The play-time-end notice applies only in FREE mode, once game time has reached
            // PlayEndTime.
            show_play_time_end = g.gl.CurrentTime >= g.gl.PlayEndTime && g.gl.PlayMode == (int)PLAY_MODE.FREE;
            ShowStartingPopup();
            CheckNewNewsAlarm();  //게임 시작하면, 확인해서 새로운 소식있을 경우 알림이 보여준다.
        }

        g.gl.PlayBGM((int)BGM.GAME_MAIN, true);

        // Only one effect plays. New alarms or notices take precedence over news, and news over
        // mail.
        if (g.gl.IsNewAlarm || g.gl.IsNewNotice)
            g.gl.PlayEffect(SFX.NEW_ALARM);
        else if (g.gl.IsNewNews)
            g.gl.PlayEffect (SFX.NEW_NEWS);
        else if (g.gl.IsNewMail)
            g.gl.PlayEffect (SFX.NEW_MAIL);

		ReportScoreToGameCenter (g.gl.User.company_value);
	}

    /// <summary>
    /// The server timer is stopped first so no ticks run while the Title scene loads, and the
    /// Vectrosity line canvas object is destroyed. RELOGIN is silent and only sets re_login; every
    /// other type plays the log-out sound.
    /// </summary>
    public void LogOut(LOGOUT_TYPE type) {
        StopServerTimer();
        Destroy(VectorLine.canvas.gameObject);

        if (type == LOGOUT_TYPE.RELOGIN) {
            re_login = true;
        } else {
            g.gl.PlayEffect(SFX.LOG_OUT);
        }

        StartCoroutine("Exit", type);
    }

    /// <summary>
    /// The message box is shown only after the Title scene has finished loading, so it appears in
    /// that scene. EXIT_BUTTON, SERVER_CONNECTION_FAILED, REMOVE_USREINFO and RELOGIN show no
    /// message here.
    /// </summary>
    IEnumerator Exit(LOGOUT_TYPE type) {
        AsyncOperation async_oper = SceneManager.LoadSceneAsync("Title");
        while (async_oper.isDone == false)
            yield return null;

        if (type == LOGOUT_TYPE.APP_UPDATE)
            ShowMessageBox((int)MESSAGE_TYPE.MESSAGE_BOX_3, (int)MESSAGE.UPDATE_APP, server_version);
        else if (type == LOGOUT_TYPE.SERVER_MAINTENANCE)
            ShowMessageBox((int)MESSAGE_TYPE.MESSAGE_BOX_1, (int)MESSAGE.ON_MAINTENANCE);
        else if (type == LOGOUT_TYPE.DUPLICATE_LOGIN)
            ShowMessageBox((int)MESSAGE_TYPE.MESSAGE_BOX_1, (int)MESSAGE.DUPLICATE_LOGIN);

        // A relogin only pauses the music; every other logout restarts the title track.
        if (type == LOGOUT_TYPE.RELOGIN)
            g.gl.PauseBGM();
        else
            g.gl.PlayBGM((int)BGM.TITLE, true);
    }

    //call by IntroVC
    public void NextFromIntroVC() {
        login.StartRequestLoadUserData();
    }

    public void LoadGameMainScene(int type) {
        SceneManager.LoadScene("GameMain");
    }

    public void StartServerTimer() {
        StartCoroutine("ServerTimer");
    }

    void StopServerTimer() {
        StopCoroutine("ServerTimer");
    }

    /// <summary>
    /// Each second it advances CurrentServerTime by 1 through DateFunc.getTimeSince, then runs the
    /// mail check, bid-end check, view refreshes, free-mode updates and maintenance check. The loop
    /// ends only through StopServerTimer, which is called by LogOut or by the channel-end branch
    /// below.
    /// </summary>
    IEnumerator ServerTimer() {
        while (true) {
            yield return server_timer_duration;
            g.gl.CurrentServerTime = DateFunc.getTimeSince(g.gl.CurrentServerTime, 1);

            mail_timer++;
            // Wraps at 120, so the mail check fires once per 120 seconds at
            // mail_check_time_offset.
            if (mail_timer >= 120)
                mail_timer = 0;

            if (mail_timer == mail_check_time_offset)
                CheckNewMail();

            CheckContractBiddingEnd();

            if (g.bidding_list_vc != null)
                g.bidding_list_vc.UpdateScrollView();

            if (g.bidding_detail_vc != null)
                g.bidding_detail_vc.updateTimer();

            // Channel-end and play-time-charge displays are refreshed only in FREE mode.
            if (g.gl.PlayMode == (int)PLAY_MODE.FREE) {
                if (g.game_main_vc != null) {
                    g.game_main_vc.UpdateChannelEndTime();
                    g.game_main_vc.UpdatePlayTimeChargeTime();
                }

                if (g.gl.CurrentTime < g.gl.PlayEndTime)
                    CheckPlayTimeChargeTime();
            }

            CheckMaintenanceTime();

            // A ChannelEndTime of 0 means no end is set. Once server time reaches the end and the
            // game has not ended, this stops both this loop and the hourly game timer, then opens
            // the end-processing view. Because the loop stops, this happens once.
            if (g.gl.ChannelEndTime > 0 && g.gl.CurrentServerTime >= g.gl.ChannelEndTime && g.gl.IsGameEnd == false) {
                StopServerTimer();
                g.game_timer.StopTimer((int)UPDATE_TYPE.HOUR);

                Instantiate(Resources.Load("Subview/GameMain/GameEndProcessingVC", typeof(GameObject)));
            }
        }
    }

    /// <summary>
    /// Shows at most one popup per call, in priority order: skipped days, then bankruptcy caution,
    /// then play-time end, then the login bonus. Each flag is cleared as its message is shown.
    /// ChangeViewByMessageClose calls this again when that message closes, so the chain continues
    /// until CheckLoginBonus is reached.
    /// </summary>
    public void ShowStartingPopup() {
        if (SkippedDays > float.Epsilon) {
            // One decimal place, for example 2.46 days is shown as "2.5".
            ShowMessageBox((int)MESSAGE_TYPE.MESSAGE_BOX_1, (int)MESSAGE.SKIPPED_W_MSG, string.Format("{0:0.0}", SkippedDays), true);
            SkippedDays = 0;
        } else if (show_bankrupt_caution) {
            // The caution shows the negative threshold from GetGameOverCash, formatted by
            // Currency.currencyLS.
            ShowMessageBox((int)MESSAGE_TYPE.MESSAGE_BOX_1, (int)MESSAGE.BANKRUPT_CAUTION, Currency.currencyLS(g.game_mgr.GetGameOverCash()), true);
            show_bankrupt_caution = false;
        } else if (show_play_time_end) {
            ShowMessageBox((int)MESSAGE_TYPE.MESSAGE_BOX_1, (int)MESSAGE.PLAY_TIME_END, null, true);
            show_play_time_end = false;
        } else {
            CheckLoginBonus();
        }
    }

    #region GamePut and Get Port Data
    /// <summary>
    /// Port requested by GoPort. It is copied into g.gl.SelectedPortIdx only after a successful
    /// GET_PORT_DATA reply.
    /// </summary>
    int selected_port_idx = -1;

    public void GoPort()
    {
        selected_port_idx = g.gl.SelectedPortIdx;

        int route_mode = 0;
        if (g.gl.TutorialOn && g.gl.TutorialIdx == 26)
            route_mode = 1;

        // Fields are joined with "` ", the same separator that ResponseFromServer splits replies
        // on. Route mode is 1 only at tutorial step 26.
        string parameter = string.Format("{0}` {1}` {2}` {3}` {4}", selected_port_idx, route_mode,g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("port/get_port_data_3.php", parameter, true, (int)REQUEST.GET_PORT_DATA);
    }

    /// <summary>
    /// Set by StartGame_Coroutine and consumed by ShowStartingPopup.
    /// </summary>
    bool show_bankrupt_caution;
    bool show_play_time_end;

    public void CheckLoginBonus() {
        
        // One-shot: clearing IsLoginBonus means the bonus view opens only once. The minute timer
        // stays stopped while it is open.
        if (g.gl.IsLoginBonus) {
            g.gl.IsLoginBonus = false;
            GameObject credit_bonus_vc_obj = Instantiate(Resources.Load("Subview/GameMain/CreditBonusVC", typeof(GameObject))) as GameObject;
            CreditBonusVC vc = credit_bonus_vc_obj.GetComponent<CreditBonusVC>();
            vc.UpdateView((int)CreditBonusVC.CREDIT_BONUS_TYPE.LOGIN_BONUS);

            g.game_timer.StopTimer((int)UPDATE_TYPE.MIN);
        }        
    }

    public void OnCreditBonusClosed(int view_type) {
        // Only after the login bonus view closes, and only when DailyBonusType is positive, does
        // the daily bonus view follow.
        if (view_type == (int)CreditBonusVC.CREDIT_BONUS_TYPE.LOGIN_BONUS && g.gl.DailyBonusType > 0) {
            Instantiate(Resources.Load("Subview/GameMain/DailyBonusVC", typeof(GameObject)));
        }
    }

    public void AddSubviewId(int instance_id) {
        subview_ids.Add(instance_id);
    }

    /// <summary>
    /// Removes only the first matching id; an unknown id removes nothing. The game timer resumes
    /// whenever the list ends up empty and the tutorial is off, even if the id was not found.
    /// </summary>
    public void OnSubviewClose(int instance_id, bool force_to_play_time) {
        for (int i = 0; i < subview_ids.Count; i++) {
            if (subview_ids[i] == instance_id) {
                subview_ids.RemoveAt(i);
                break;
            }
        }

        if (subview_ids.Count <= 0 && !g.gl.TutorialOn) {
            g.game_timer.ResumeTimer(force_to_play_time);
        }
    }

    /// <summary>
    /// Also reports true while the ship action list still has actions, even when no subview is
    /// registered.
    /// </summary>
    public bool IsSubviewExist() {
        bool subivew_exist = subview_ids.Count > 0;

        if (g.ship_action_list_vc != null)
            subivew_exist = subivew_exist || g.ship_action_list_vc.IsActionExist();

        return subivew_exist;
    }

    /// <summary>
    /// Collects the names whose texture must be rendered again. Key 0 is the company and each ship
    /// uses its idx. An entry is added when the name saved under PlayerPrefs "NAME_&lt;key&gt;"
    /// differs from the current name, or when the texture is missing. The capture canvas is created
    /// only if at least one entry exists.
    /// </summary>
    IEnumerator CheckNameTexture() {
        Dictionary<int, string> names = new Dictionary<int, string>();

        string texture_company_name = PlayerPrefs.GetString("NAME_0");
        if (g.gl.User.company_name.Equals(texture_company_name) == false || (TextCapture.IsNameTextureExist(0)) == false) {
            names.Add(0, g.gl.User.company_name);
        }

        for (int i = 0; i < g.gl.User.ship_num; i++) {
            string texture_name = PlayerPrefs.GetString("NAME_" + g.gl.UserShip[i].idx.ToString());
            if (g.gl.UserShip[i].name.Equals(texture_name) == false || (TextCapture.IsNameTextureExist(g.gl.UserShip[i].idx)) == false) {
                names.Add(g.gl.UserShip[i].idx, g.gl.UserShip[i].name);
            }
        }

        if (names.Count > 0) {
            GameObject text_capture_obj = Instantiate(Resources.Load("Subview/Misc/CaptureCanvas", typeof(GameObject))) as GameObject;
            TextCapture text_capture = text_capture_obj.GetComponent<TextCapture>();

            yield return StartCoroutine(text_capture.CaptureMultipleName(names));
        }
    }

    /// <summary>
    /// Adds warning alarms for long contracts. For status 0, an alarm is added once 9 months have
    /// passed since contract_time. For status 1, an alarm is added when delivery lags behind the
    /// share of the year still left. Contracts with status above 1 are ignored.
    /// </summary>
    void AddLongContractWarningAlarm()
    {
        for(int i=0; i<g.gl.UserLongContractNum; i++)
        {
            if (g.gl.UserLongContract[i].status > 1)
                continue;

            if(g.gl.UserLongContract[i].status == 0)
            {
                int next_month = DateFunc.addMonthToDate(g.gl.UserLongContract[i].contract_time, 9);
                if(g.gl.CurrentTime >= next_month)
                {
                    g.game_mgr.AddNewAlarm(0, (int)MESSAGE_INDEX.NEW_ALARM.LONG_CONTRACT_NOT_START, g.gl.CurrentTime, g.gl.UserLongContract[i].idx);
                }
            }
            else if(g.gl.UserLongContract[i].status == 1)
            {
                // end_date is start_time plus current_period − 1 years. left_day is the day count
                // DateFunc.getDayInterval returns between it and the current game time, expressed
                // as a fraction of a 365-day year.
                int end_date = DateFunc.addYearToDate(g.gl.UserLongContract[i].start_time, g.gl.UserLongContract[i].current_period - 1);
                float left_day = DateFunc.getDayInterval(end_date, g.gl.CurrentTime);
                float per_left_time = left_day / 365.0f;
                float per_progress = (float)g.gl.UserLongContract[i].complete_weight / (float)g.gl.UserLongContract[i].weight_year;

                // Example: 219 days left gives 0.6. If 400 of 1000 weight is delivered, progress
                // is 0.4, which is below 0.6, so an alarm is added. With 146 days left (0.4),
                // nothing is added, because under half a year remains.
                if (per_left_time >= 0.5f && per_progress < per_left_time && g.gl.UserLongContract[i].complete_weight < g.gl.UserLongContract[i].weight_year)
                    g.game_mgr.AddNewAlarm(0, (int)MESSAGE_INDEX.NEW_ALARM.LONG_CONTRACT_NOT_ENOUGH, g.gl.CurrentTime, g.gl.UserLongContract[i].idx);
            }
        }
    }

    //called when shpment started
    public bool MakeShipEvent(int ary_idx, int port_from, int port_to, float sail_time) {
        // Pending event fields are cleared first, so a false return leaves them all zero. At most
        // one event is rolled: the hidden fee first, and pirates only when no fee was set.
        g.gl.UserShip[ary_idx].tmp_event_type = 0;
        g.gl.UserShip[ary_idx].tmp_event_time = 0;
        g.gl.UserShip[ary_idx].tmp_event_period = 0;
        g.gl.UserShip[ary_idx].tmp_event_arg0 = 0;

        //fee hidden fee
        if (g.gl.UserShip[ary_idx].int_maintenance < 7000000 && g.gl.RouteDistance[port_from, port_to] > 500.0f) {
            // Chance per thousand is ((7,000,000 − maintenance) / 500,000)² × distance / 5000,
            // checked only below 7,000,000 maintenance and over 500 distance. Example: maintenance
            // 5,000,000 and distance 2500 give 16 × 0.5 = 8. A roll of 0..8 then hits, 9 of 1000
            // values.
            float probability = Mathf.Pow((7000000 - g.gl.UserShip[ary_idx].int_maintenance) / 500000.0f, 2) * ((g.gl.RouteDistance[port_from, port_to]) / 5000.0f);
            int rand = UnityEngine.Random.Range(0, 1000);
            if (rand <= probability) {
                // The event offset passed to DateFunc.addSecToDate is drawn from 20% to 80% of
                // sail_time × 100, inclusive. For example, sail_time 3 gives 60..240.
                int min_random = (int)(sail_time * 100 * 0.2f);
                int max_random = (int)(sail_time * 100 * 0.8f);

                int rand_val = UnityEngine.Random.Range(min_random, max_random + 1);
                g.gl.UserShip[ary_idx].tmp_event_type = (int)SHIP_EVENT_TYPE.HIDDEN_FEE;
                g.gl.UserShip[ary_idx].tmp_event_time = DateFunc.addSecToDate(g.gl.CurrentTime, rand_val);
                // Draws 50..200 inclusive, then rounds down to a multiple of ten: 137 becomes 130,
                // while 200 stays 200.
                int false_percent = UnityEngine.Random.Range(50, 201);     //50~200
                false_percent = false_percent - (false_percent % 10);     //to the tenth place
                g.gl.UserShip[ary_idx].tmp_event_period = false_percent;
                // Fee is the model price × percent × 0.0002. For example, price 10,000,000 at 130
                // percent gives 260,000.
                g.gl.UserShip[ary_idx].tmp_event_arg0 = (int)(g.gl.ShipInfo[g.gl.UserShip[ary_idx].model].price * g.gl.UserShip[ary_idx].tmp_event_period * 0.01f * 0.02f);
            }
        }

        if (g.gl.UserShip[ary_idx].tmp_event_type == 0) {
            // Month is taken from the two digits just above the last four of CurrentTime. For
            // example, 1234071514 gives 123407, then 7.
            int month = (g.gl.CurrentTime / 10000) % 100;
            int pirate_emergency_num = 0;
            for (int i = 0; i < g.gl.User.ship_num; i++) {
                if (g.gl.UserShip[i].event_type == (int)SHIP_EVENT_TYPE.PIRATE_EMERGENCY)
                    pirate_emergency_num++;
            }

            // Pirates can appear only in months 7 and 8, on routes over 2000, with 5 in 100 odds,
            // and only while fewer than 3 ships are already in a pirate emergency.
            int rand = UnityEngine.Random.Range(0, 100);
            if (month == 7 || month == 8) {
                if (g.gl.RouteDistance[port_from, port_to] > 2000.0f && rand < 5 && pirate_emergency_num < 3) {
                    int min_random = (int)(sail_time * 100 * 0.2f);
                    int max_random = (int)(sail_time * 100 * 0.8f);

                    int rand_val = UnityEngine.Random.Range(min_random, max_random + 1);
                    g.gl.UserShip[ary_idx].tmp_event_type = (int)SHIP_EVENT_TYPE.PIRATE_EMERGENCY;
                    g.gl.UserShip[ary_idx].tmp_event_time = DateFunc.addSecToDate(g.gl.CurrentTime, rand_val);
                    g.gl.UserShip[ary_idx].tmp_event_period = 200;
                    // Yields 2,500,000 to 3,500,000 in steps of 100,000.
                    g.gl.UserShip[ary_idx].tmp_event_arg0 = UnityEngine.Random.Range(25, 36) * 100000;
                }
            }

        }

        // True when either event was set.
        return g.gl.UserShip[ary_idx].tmp_event_type > 0;
    }

    /// <summary>
    /// Returns the index of the first strike news for destination port arg[0] whose day range holds
    /// the current day. The range runs from date inclusive to arg[1] exclusive, with the current
    /// day being CurrentTime / 100. Returns -1 when no such news exists.
    /// </summary>
    public int CheckPortStrike(int port_to) {
        int strike_idx = -1;
        for (int i = 0; i < g.gl.News.Count; i++) {
            if (g.gl.News[i].msg_index == (int)MESSAGE_INDEX.NEW_NEWS_PORT.HAPPEN_STRIKE &&
                g.gl.CurrentTime / 100 >= g.gl.News[i].date && g.gl.CurrentTime / 100 < g.gl.News[i].arg[1] &&
                g.gl.News[i].arg[0] == port_to) {
                strike_idx = i;
                break;
            }
        }

        return strike_idx;
    }

    #endregion

    #region Checking robotconnection adding alarms
    /// <summary>
    /// Walks the news list from its end and picks up to 3 entries to announce. In FREE mode, ship
    /// subtract events are picked once their date has passed and are marked read, so they are
    /// announced once. Other news is picked only when date × 100 equals CurrentTime exactly.
    /// Entries are still marked read during the tutorial, even though no popup is shown then.
    /// </summary>
    public void CheckNewNewsAlarm() {
        bool strike_port_event_happen = false;
        List<int> checked_idx = new List<int>();
        for (int i = g.gl.News.Count - 1; i >= 0; i--) {
            bool insert = false;

            //subtract event는 시간(날짜)가 끝난게 올라간다.
            if (g.gl.PlayMode == (int)PLAY_MODE.FREE && g.gl.News[i].msg_index <= (int)MESSAGE_INDEX.NEW_NEWS_SHIP.SUBTRACT_EVENT_4) {
                if (g.gl.News[i].read == 0 && g.gl.News[i].date <= g.gl.CurrentTime / 100) {
                    g.gl.News[i].read = 1;
                    insert = true;
                }
            } else {
                if (g.gl.News[i].date * 100 == g.gl.CurrentTime) {
                    insert = true;
                    if (g.gl.News[i].msg_index == (int)MESSAGE_INDEX.NEW_NEWS_PORT.HAPPEN_STRIKE ||
                        g.gl.News[i].msg_index == (int)MESSAGE_INDEX.NEW_NEWS_PORT.END_STRIKE)
                        strike_port_event_happen = true;
                }
            }

            if (insert) {
                // Inserting at the front while walking backward keeps the list in ascending index
                // order, so the oldest picked news is announced first.
                checked_idx.Insert(0, i);
                if (checked_idx.Count >= 3)
                    break;
            }
        }

        if (g.gl.TutorialOn == false) {
            for (int i = 0; i < checked_idx.Count; i++) {
                g.news_alarm_vc.NewNewsAlarm(checked_idx[i]);
            }
        }

        if (strike_port_event_happen && g.gm_mgr != null) {
            g.gm_mgr.UpdateStrikePortDot();
        }

        if ((checked_idx.Count > 0) && g.news_vc != null)
            g.news_vc.updateNews();
    }

    /// <summary>
    /// Inserted at the front, so g.gl.Alarm stays newest first. Unused arguments are stored as 0.
    /// </summary>
    public void AddNewAlarm(long idx, int msg_index, int date, int arg0 = 0, int arg1 = 0, int arg2 = 0) {
        Global.alarm alarm = new Global.alarm();
        alarm.idx = idx;
        alarm.msg_index = msg_index;
        alarm.date = date;
        alarm.arg = new int[3];
        alarm.arg[0] = arg0;
        alarm.arg[1] = arg1;
        alarm.arg[2] = arg2;

        g.gl.Alarm.Insert(0, alarm);
        g.gl.IsNewAlarm = true;
        if (g.game_main_vc != null)
            g.game_main_vc.UpdateNewMark();
    }

    /// <summary>
    /// Appended at the end, so the news list runs oldest to newest; CheckNewNewsAlarm walks it from
    /// the end.
    /// </summary>
    public void AddNewNews(int msg_idx, int date, int read, int arg0, int arg1, int arg2, int arg3) {
        Global.news news = new Global.news();
        news.msg_index = msg_idx;
        news.date = date;
        news.arg = new int[4];
        news.arg[0] = arg0;
        news.arg[1] = arg1;
        news.arg[2] = arg2;
        news.arg[3] = arg3;
        news.read = read;

        g.gl.News.Add(news);
    }

    //새롭게 개항한 항구 검사
    public bool CheckNewPort() {
        // An exist value above 1 holds an opening day compared with CurrentTime / 100. Once that
        // day is reached, the value becomes 1, which the port-data parsing treats as open. Returns
        // whether any port changed.
        bool port_exist_changed = false;
        for (int i = 0; i < (int)PortInfo.TOTAL_PORT_NUM; i++) {
            if (g.gl.PortInfo[i].exist > 1 && g.gl.PortInfo[i].exist <= g.gl.CurrentTime / 100) {
                g.gl.PortInfo[i].exist = 1;
                port_exist_changed = true;
            }
        }
        return port_exist_changed;
    }
    #endregion

    #region Score and News and Alarm checking

    // call by TutorialManager
    public void RequestTutorialDone() {
        string parameter = string.Format("{0}` {1}` {2}` {3}", Global.GetRequestID(), g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("company/update_tutorial_done.php", parameter, false, (int)REQUEST.UPDATE_TUTORIAL_DONE);
    }

    /// <summary>
    /// The reply also carries server time, app version and maintenance time, which
    /// ResponseFromServer applies.
    /// </summary>
    public void CheckNewMail() {
        string parameter = string.Format("{0}` {1}` {2}` {3}", Global.GetRequestID(), g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("message/check_message.php", parameter, false, (int)REQUEST.CHECK_MESSAGE);
    }

    void CheckMaintenanceTime() {
        // Exact equality, so the notice appears only on the single tick that matches.
        if (g.gl.CurrentServerTime == maintenance_time) {
            ShowMessageBox((int)MESSAGE_TYPE.MESSAGE_BOX_1, (int)MESSAGE.MAINTENANCE_START_CALL);
        }
    }

    /// <summary>
    /// Reads the last six digits of CurrentServerTime as hour, minute and second. A mail check runs
    /// at the start of every even hour: for example, ...140000 triggers one, while ...150000 and
    /// ...140100 do not.
    /// </summary>
    void CheckPlayTimeChargeTime() {
        long min = (g.gl.CurrentServerTime / 100) % 100;
        long hour = (g.gl.CurrentServerTime / 10000) % 100;

        if (hour % 2 == 0 && min == 0 && g.gl.CurrentServerTime % 100 == 0) {
            CheckNewMail();
        }
    }

    /// <summary>
    /// Requests the result for each bid whose end time equals the server time exactly, that has a
    /// positive bid price and is still undecided (win 0). The minute timer is stopped when at least
    /// one request is sent. The reply sets win to 1 or 2.
    /// </summary>
    void CheckContractBiddingEnd() {
        bool check_contract_list = false;
        for (int i = 0; i < g.gl.ContractBidNum; i++) {
            if (g.gl.ContractBid[i].bid_end_time == g.gl.CurrentServerTime && g.gl.ContractBid[i].bid_price > 0 && g.gl.ContractBid[i].win == 0) {
                string parameter = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), g.gl.ContractBid[i].idx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
                RequestToServer("port/get_contract_bidding_result_1.php", parameter, true, (int)REQUEST.GET_CONTRACT_BIDDING_RESULT);

                check_contract_list = true;
            }
        }

        if(check_contract_list)
            g.game_timer.StopTimer((int)UPDATE_TYPE.MIN);
    }
    #endregion

    /// <summary>
    /// Only one in-app view exists at a time; calls are ignored while one is open. It is registered
    /// as a subview so that closing it can resume the timer. A sorting order of 0 or more is
    /// applied.
    /// </summary>
    public void LoadInAppVC(int sorting_order=-1) {
        if (inapp_vc == null) {
            g.gl.PlayEffect(SFX.OPEN_WINDOW);
            g.game_timer.StopTimer((int)UPDATE_TYPE.HOUR);

            inapp_vc = Instantiate(Resources.Load("Subview/GameMain/InAppVC", typeof(GameObject))) as GameObject;
            AddSubviewId(inapp_vc.GetInstanceID());

            if (sorting_order >= 0) {
                Canvas canvas = inapp_vc.GetComponent<Canvas>();
                canvas.sortingOrder = sorting_order;
            }

            InAppVC vc = inapp_vc.GetComponent<InAppVC>();
            vc.Load();
        }
    }

    /// <summary>
    /// Unlike the in-app view, it is not tracked, and a sorting order is applied only when it is
    /// positive.
    /// </summary>
    public void LoadHelpVC(int sorting_order = -1) {
        g.gl.PlayEffect(SFX.HELP);

        GameObject help_vc = Instantiate(Resources.Load("Subview/Misc/HelpVC", typeof(GameObject))) as GameObject;
        if(sorting_order > 0) {
            Canvas canvas = help_vc.GetComponent<Canvas>();
            if (canvas != null)
                canvas.sortingOrder = sorting_order;
        }
    }

    public void SetGameEnd() {

    }

    /// <summary>
    /// Returns the negative of the larger value: the fixed GameOverCash, or GameOverValuePercent
    /// percent of company value. Example: a floor of 1,000,000 with 1% of 500,000,000 (5,000,000)
    /// gives −5,000,000.
    /// </summary>
    public long GetGameOverCash() {
        long treshold_cash = -Math.Max(g.gl.GameOverCash, (long)(g.gl.User.company_value * 0.01f * g.gl.GameOverValuePercent));
        return treshold_cash;
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, with the fractional part truncated.
    /// </summary>
    public long UnixTimeNow() {
        var timeSpan = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0));
        return (long)timeSpan.TotalSeconds;
    }

    public void ResetLocalData() {
        PlayerPrefs.SetInt("CHECK_ALARM_DATE", 0);
        PlayerPrefs.SetInt("CHECK_NEWS_DATE", 0);
        PlayerPrefs.SetInt("CHECK_ENDING", 0);
    }

    /// <summary>
    /// Opens the app's store page through Application.OpenURL; CloseMessage_Ok calls it when the
    /// update message is confirmed.
    /// </summary>
    public void UpdateApp() {
        Application.OpenURL("market://details?id=com.example.shiptycoon");
    }

    /// <summary>
    /// Activates the Google Play Games platform and authenticates the local user. On success the
    /// user id is stored in Global.SocialID; a failure is only logged.
    /// </summary>
    void AuthenticateSocial() {
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
        GooglePlayGames.PlayGamesPlatform.Activate ();
        Social.localUser.Authenticate((bool success) => {
            if (success == true) {
                Global.SocialID = Social.localUser.id;				
			} else {
				Debug.Log ("AuthenticateSocial was failed");
			}
		});
	}
	
	void ReportScoreToGameCenter(long score) {
    }

    public void SetFileDirectory(string _file_directory) {
        file_directory = _file_directory;
    }

    /// <summary>
    /// Closing any of the three starting messages runs ShowStartingPopup again, so the next pending
    /// popup or the login bonus follows.
    /// </summary>
    protected override void ChangeViewByMessageClose(int message_index) {
        base.ChangeViewByMessageClose(message_index);

        if (message_index == (int)MESSAGE.SKIPPED_W_MSG || 
            message_index == (int)MESSAGE.BANKRUPT_CAUTION ||
            message_index == (int)MESSAGE.PLAY_TIME_END) {
            ShowStartingPopup();
        }
    }

    protected override void CloseMessage_Ok(int message_index) {
        base.CloseMessage_Ok(message_index);

        if (message_index == (int)MESSAGE.UPDATE_APP) {
            UpdateApp();
        }
    }

    /// <summary>
    /// CHECK_MESSAGE errors are dropped without base handling. A failed first version check
    /// switches Global.IP and retries once as CHECK_SERVER_1. If that retry also fails, Global.IP
    /// is set to the other address and the base error handling runs.
    /// </summary>
    protected override void ResponseErrorFromServer(string error, int _request_idx) {
        if (_request_idx == (int)REQUEST.CHECK_MESSAGE) {
        } else if (_request_idx == (int)REQUEST.CHECK_SERVER_0) {
            //global trade china server is not response after updating internet protocol address
            //so adding asian country address
            Global.IP = "http://203.0.113.10:8284/ShipTycoon/";
            RequestToServer("login/check_version.php", "", true, (int)REQUEST.CHECK_SERVER_1);
        } else if (_request_idx == (int)REQUEST.CHECK_SERVER_1) {
            Global.IP = "http://shipserver.example:8284/ShipTycoon/";
            base.ResponseErrorFromServer(error, _request_idx);
        } else {
            base.ResponseErrorFromServer(error, _request_idx);
        }
    }

    /// <summary>
    /// Every reply is split on "` ", and its last field must be the request's ok marker. Fields are
    /// then read strictly in order through the cursor t, so the parsing order must match the
    /// server's field order exactly.
    /// </summary>
    protected override void ResponseFromServer(string content, int request_idx) {
        if (request_idx == (int)REQUEST.GET_PORT_DATA) {
            int t = 0;
            string[] Data = Regex.Split(content, "` ");

            if (Data[Data.Length - 1].Equals("get_port_data_ok")) {
                g.gl.SelectedPortIdx = selected_port_idx;

                // 인도되었거나(-1) 항해를 마친(3) 배는 항구에 들어오면 정박(0) 상태가 된다.
                for (int i = 0; i < g.gl.User.ship_num; i++) {
                    if (g.gl.UserShip[i].port[1] == selected_port_idx && (g.gl.UserShip[i].status == -1 || g.gl.UserShip[i].status == 3))
                        g.gl.UserShip[i].status = 0;
                }

                // Time fields come first, ahead of the port fields.
                g.gl.CurrentServerTime = long.Parse(Data[t++]);
                g.gl.ChannelProceedTime = int.Parse(Data[t++]);
                g.money_vc.UpdateDate();

                //port
                int p = g.gl.SelectedPortIdx;
                g.gl.PortInfo[p].value = int.Parse(Data[t++]);
                g.gl.PortInfo[p].owner_idx = int.Parse(Data[t++]);
                g.gl.PortInfo[p].owner = Data[t++];

                //pier_num
                for (int i = 0; i < (int)PortInfo.MAX_PIER_LEVEL; i++)
                    g.gl.PortInfo[p].pier_level[i] = int.Parse(Data[t++]);

                //total_income
                for (int i = 0; i < (int)PortInfo.MAX_PIER_LEVEL + 1; i++)
                    g.gl.PortInfo[p].total_income[i] = long.Parse(Data[t++]);

                //volume
                for (int i = 0; i < (int)PortInfo.MAX_PIER_LEVEL; i++) {
                    // Volumes arrive row by row: MAX_PIER_LEVEL rows of MAX_PIER_LEVEL + 1 values.
                    for (int j = 0; j < (int)PortInfo.MAX_PIER_LEVEL + 1; j++)
                        g.gl.PortInfo[p].pier_volume[i, j] = long.Parse(Data[t++]);
                }

                // Per-size counts are reset because each contract is written at the slot given by
                // its current count.
                for (int i = 0; i < (int)PortInfo.MAX_PIER_LEVEL; i++)
                    g.gl.PortContractNum[i] = 0;

                int contract_num = int.Parse(Data[t++]);
                for (int i = 0; i < contract_num; i++) {
                    // The first field of each contract selects its size row, and the current count
                    // for that row gives the next free slot.
                    int size = int.Parse(Data[t++]);
                    int idx = g.gl.PortContractNum[size];

                    g.gl.PortContract[size, idx].idx = int.Parse(Data[t++]);
                    g.gl.PortContract[size, idx].item = int.Parse(Data[t++]);
                    g.gl.PortContract[size, idx].weight = int.Parse(Data[t++]);
                    g.gl.PortContract[size, idx].fare = int.Parse(Data[t++]);
                    g.gl.PortContract[size, idx].port_from = g.gl.SelectedPortIdx;
                    g.gl.PortContract[size, idx].port_to = int.Parse(Data[t++]);
                    g.gl.PortContract[size, idx].earn_trust = int.Parse(Data[t++]);
                    g.gl.PortContract[size, idx].earn_exp = int.Parse(Data[t++]);
                    g.gl.PortContract[size, idx].deadline = int.Parse(Data[t++]);
                    g.gl.PortContract[size, idx].active = int.Parse(Data[t++]);
                    g.gl.PortContract[size, idx].active_time = long.Parse(Data[t++]);

                    g.gl.TempPortContract[size, idx] = g.gl.PortContract[size, idx];
                    g.gl.PortContractNum[size]++;
                }

                g.gl.SelectedContractListNum = 0;
                for (int i = 0; i < (int)PortInfo.MAX_PIER_LEVEL; i++)
                    g.gl.PortLongContractNum[i] = 0;

                contract_num = int.Parse(Data[t++]);
                for (int i = 0; i < contract_num; i++) {
                    int item = int.Parse(Data[t++]);
                    int port_to = int.Parse(Data[t++]);
                    // Integer division maps item to a size. For example, 45 gives 0, 65 gives 1,
                    // 80 gives 2 (2 − 1 + 1), and 95 gives 3.
                    int size = item / 30 - 1;
                    if (item >= 70)
                        size++;

                    // A long contract is kept only when both ports are open and both have the pier
                    // its size needs. Size 0 needs none, sizes 1–2 need pier_level[2], and size 3
                    // needs pier_level[3]. Skipped contracts advance t by 8, the number of fields
                    // a kept one reads after item and port_to, so later fields stay aligned.
                    if (g.gl.PortInfo[g.gl.SelectedPortIdx].exist == 1 && g.gl.PortInfo[port_to].exist == 1) {
                        if (size == 0 ||
                            ((size == 1 || size == 2) && (g.gl.PortInfo[g.gl.SelectedPortIdx].pier_level[2] > 0 && g.gl.PortInfo[port_to].pier_level[2] > 0)) ||
                            (size == 3 && (g.gl.PortInfo[g.gl.SelectedPortIdx].pier_level[3] > 0 && g.gl.PortInfo[port_to].pier_level[3] > 0))) {
                            int idx = g.gl.PortLongContractNum[size];
                            g.gl.PortLongContract[size, idx].idx = int.Parse(Data[t++]);
                            g.gl.PortLongContract[size, idx].item = item;
                            g.gl.PortLongContract[size, idx].port_from = g.gl.SelectedPortIdx;
                            g.gl.PortLongContract[size, idx].port_to = port_to;
                            g.gl.PortLongContract[size, idx].period = int.Parse(Data[t++]);
                            g.gl.PortLongContract[size, idx].weight_year = int.Parse(Data[t++]);
                            g.gl.PortLongContract[size, idx].max_bid_price = int.Parse(Data[t++]);
                            // The received value is scaled by 100.
                            g.gl.PortLongContract[size, idx].bid_end_time = long.Parse(Data[t++]) * 100;
                            g.gl.PortLongContract[size, idx].win_company_num = int.Parse(Data[t++]);
							g.gl.PortLongContract[size, idx].bid_count = int.Parse(Data[t++]);
                            g.gl.PortLongContract[size, idx].earn_experience = int.Parse(Data[t++]);
                            g.gl.PortLongContract[size, idx].bid_price = 0;
                            g.gl.PortLongContract[size, idx].win = 0;
                            g.gl.PortLongContractNum[size]++;


							// Copies the fresh bid count into the user's existing bid record with
							// the same idx, if there is one.
							for (int j = 0; j < g.gl.ContractBidNum; j++){
								if (g.gl.ContractBid[j].idx == g.gl.PortLongContract[size, idx].idx) {
									g.gl.ContractBid[j].bid_count = g.gl.PortLongContract[size, idx].bid_count;
									break;
								}
							}
                        } else {
                            t += 8;
                        }
                    } else {
                        t += 8;
                    }
                }

                // The game timer is set to the current game time before the Port scene is loaded.
                g.game_timer.SetServerPlayTime(g.gl.CurrentTime);
                SceneManager.LoadScene("Port");
            } else {
                ShowNetworkErrorMessage(content);
            }
        } else if (request_idx == (int)REQUEST.GET_CONTRACT_BIDDING_RESULT) {
            int t = 0;
            string[] Data = Regex.Split(content, "` ");
            if (Data[Data.Length - 1].Equals("get_contract_bidding_result_ok")) {
                // The contract idx is matched only against bids still undecided (win 0). If none
                // matches, the whole reply is ignored.
                int idx = int.Parse(Data[t++]);
                int cont_idx = -1;

                for (int i = 0; i < g.gl.ContractBidNum; i++) {
                    if (g.gl.ContractBid[i].idx == idx && g.gl.ContractBid[i].win == 0) {
                        cont_idx = i;
                        break;
                    }
                }

                if (cont_idx >= 0) {
                    bool his_win = false;
                    Global.contract_bidding_result cont_result= new Global.contract_bidding_result();
                    cont_result.port = new int[2];
                    cont_result.winner_name = new string[5];
                    cont_result.win_price = new long[5];

                    cont_result.port[0] = Int32.Parse(Data[t++]);
                    cont_result.port[1] = Int32.Parse(Data[t++]);
                    cont_result.item = Int32.Parse(Data[t++]);
                    cont_result.period = Int32.Parse(Data[t++]);
                    cont_result.weight_year = Int32.Parse(Data[t++]);
                    cont_result.bidders_num = Int32.Parse(Data[t++]);

                    cont_result.winner_num = 0;
                    // There are five winner names; the player has won if any of them equals the
                    // company name. winner_num counts the prices above zero.
                    for (int i = 0; i < 5; i++) {
                        cont_result.winner_name[i] = Data[t++];
                        if (cont_result.winner_name[i].Equals(g.gl.User.company_name))
                            his_win = true;
                    }
                    for (int i = 0; i < 5; i++) {
                        cont_result.win_price[i] = Int32.Parse(Data[t++]);
                        if (cont_result.win_price[i] > 0)
                            cont_result.winner_num++;
                    }

                    g.gl.ContractBid[cont_idx].bid_end_play_time = g.gl.CurrentTime;
                    
                    if (his_win) {
                        // These two fields are read only when the player has won.
                        int long_contract_idx = Int32.Parse(Data[t++]);
                        int earn_experience = Int32.Parse(Data[t++]);

                        g.gl.ContractBid[cont_idx].win = 1;
                        // The won contract is written at the slot after the last existing
                        // contract, then the count grows.
                        int new_cont_idx = g.gl.UserLongContractNum;
                        g.gl.UserLongContract[new_cont_idx].idx = long_contract_idx;
                        g.gl.UserLongContract[new_cont_idx].contract_time = g.gl.CurrentTime - g.gl.CurrentTime % 100; // 초단위는 무시
                        g.gl.UserLongContract[new_cont_idx].item = cont_result.item;
                        g.gl.UserLongContract[new_cont_idx].port_from = cont_result.port[0];
                        g.gl.UserLongContract[new_cont_idx].port_to = cont_result.port[1];
                        g.gl.UserLongContract[new_cont_idx].status = (int)LONG_CONTRACT_STATUS.WAITING_FOR_START;
                        g.gl.UserLongContract[new_cont_idx].period = cont_result.period;
                        g.gl.UserLongContract[new_cont_idx].weight_year = cont_result.weight_year;
                        g.gl.UserLongContract[new_cont_idx].fare_year = g.gl.ContractBid[cont_idx].bid_price;
                        g.gl.UserLongContract[new_cont_idx].start_time = 0;
                        g.gl.UserLongContract[new_cont_idx].current_period = 0;
                        g.gl.UserLongContract[new_cont_idx].shipment_weight = 0;
                        g.gl.UserLongContract[new_cont_idx].complete_weight = 0;
                        g.gl.UserLongContract[new_cont_idx].earn_experience = earn_experience;
                        g.gl.UserLongContractNum++;
                        if (g.game_timer != null) {
                            g.game_timer.SetIsLongContractUpdated();
                        }
                    } else {
                        g.gl.ContractBid[cont_idx].win = 2;
                    }

                    GameObject bidding_result_vc_obj = Instantiate(Resources.Load("SubView/GameMain/ContractBiddingResultVC", typeof(GameObject))) as GameObject;
                    ContractBiddingResultVC bidding_result_vc = bidding_result_vc_obj.GetComponentInChildren<ContractBiddingResultVC>();

                    bidding_result_vc.UpdateView(cont_result);

                    if (g.bidding_list_vc != null)
                        g.bidding_list_vc.UpdateScrollView();

                    if (g.game_main_vc != null) {
                        g.game_main_vc.UpdateBiddingAndLongContractNum();
                    }

                    if (his_win) {
                        g.gl.PlayEffect(SFX.BID_RESULT_SUCCESS);
                    }else {
                        g.gl.PlayEffect(SFX.BID_RESULT_FAIL);
                    }
                }
            }else{
                ShowNetworkErrorMessage(content);
            }
        } else if (request_idx == (int)REQUEST.CHECK_MESSAGE) {
            int t = 0;
            string[] Data = Regex.Split(content, "` ");

            if (Data[Data.Length - 1].Equals("check_message_ok")) {
                // Field order: server time, proceed time, new-mail flag, server version and
                // maintenance time.
                g.gl.CurrentServerTime = long.Parse(Data[t++]);
                g.gl.ChannelProceedTime = int.Parse(Data[t++]);
                g.gl.IsNewMail = int.Parse(Data[t++]) > 0 ? true : false;

                server_version = Data[t++];
                maintenance_time = long.Parse(Data[t++]);

                g.money_vc.UpdateDate();

                if(SceneManager.GetActiveScene().name.Equals("GameMain") && g.game_main_vc != null) {
                    g.game_main_vc.UpdateNewMark();
                }

                // The version check runs only for five-character strings. If the bundle version
                // sorts before the server version, for example "1.2.3" against "1.2.4", the game
                // logs out for an update. A server version of exactly "0.0.0" logs out for
                // maintenance.
                if (server_version.Length == 5) {
                    if (string.Compare(Global.BundleVersion, server_version) < 0) {
                        LogOut(LOGOUT_TYPE.APP_UPDATE);
                    } else if (string.Compare(server_version, "0.0.0") == 0) {
                        LogOut(LOGOUT_TYPE.SERVER_MAINTENANCE);
                    }
                }
            }
        } else if (request_idx == (int)REQUEST.CHECK_SERVER_0) {
        } else if (request_idx == (int)REQUEST.CHECK_SERVER_1) {
        }
    }

    /// <summary>
    /// Tags attached to each request so replies and errors can be routed back to the right branch.
    /// </summary>
    private enum REQUEST {
        GET_PORT_DATA,
        GET_CONTRACT_BIDDING_RESULT,
        CHECK_MESSAGE,
        CHECK_SERVER_0,
        CHECK_SERVER_1,
        UPDATE_TUTORIAL_DONE,
    }

    /// <summary>
    /// Exit shows a message only for APP_UPDATE, SERVER_MAINTENANCE and DUPLICATE_LOGIN. RELOGIN
    /// also triggers a new login once the Title scene loads.
    /// </summary>
    public enum LOGOUT_TYPE{
        EXIT_BUTTON,
        SERVER_CONNECTION_FAILED,
        REMOVE_USREINFO,
        RELOGIN,
        SERVER_MAINTENANCE,
        APP_UPDATE,
        DUPLICATE_LOGIN,
    }
}
