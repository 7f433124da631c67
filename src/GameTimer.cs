/*
 * Drives the game clock of a shipping simulation: while playing, each 0.08 seconds of real time
 * advances g.gl.CurrentTime by game_speed ticks, and each tick handles arrivals, maintenance,
 * automatic route departures, long-term contract deadlines and wear on lifetime, maintenance and
 * fuel. The play/pause and speed buttons, scene loads and server replies start and stop the clock
 * through SetGameSpeed, StartTimer and StopTimer, which share game_speed, saved_game_speed and
 * is_playing. Events that need the player or the server, such as arrivals, alarms and month ends,
 * stop the clock first, and the matching branch of ResponseFromServer applies the server's answer
 * and may resume it. Play time not yet saved is tracked against server_play_time, and the exit,
 * relogin and quit paths save it before leaving.
 */
using System;
using System.IO.Compression;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// game_speed : 현재의 게임 스피드를 의미하는 것으로 game_speed > 0 일때 시간이 진행되고, game_speed == 0 일때 정지상태이다.
// saved_game_speed : timer가 정지될 때 정지 직전의 게임 스피드를 백업해놓는다.

public class GameTimer : NetworkObject
{
    /// <summary>
    /// Request codes passed as the request index of each RequestToServer call; ResponseFromServer
    /// and ResponseErrorFromServer branch on the same value to know which reply they are handling,
    /// so a new request needs a member here and a branch there.
    /// </summary>
    enum REQUEST
    {
        UPDATE_PLAY_TIME,
        UPDATE_COMPANY_DATA,
        NAVIGATE_DONE,
        MAINTAIN_DONE,
        GET_SERVER_TIME,
        TRIGGER_EVENT,
        MAKE_EVENT,
        REMOVE_USERINFO_IN_CHANNEL,
        NAVIGATE_START,
        MAINTAIN_START
    };

    /// <summary>
    /// Static so other classes can read it through GetGameSpeed. OnChangeGameSpeed moves it by
    /// doubling from 1 and halving, so the button path yields 0, 1, 2 or Max_Speed (4), and Timer
    /// runs this many ticks per 0.08-second step.
    /// </summary>
    public static int game_speed = 0;
    // 해당 개체가 여러개 생성되지 않도록 한다.
    private static int awake_count = 0;
    // 최대 배속 지정
    private const int Max_Speed = 4;


    /// <summary>
    /// The play/pause icon; UpdateView swaps its sprite and runs a pulsing scale tween on it while
    /// paused.
    /// </summary>
    public Image imagePlayPause;
    public Button buttonPlayPause;
    public Button buttonMiunsSpeed;
    public Button buttonPlusSpeed;

    /// <summary>
    /// Indexed by play_state in UpdateView: element 0 is shown while time runs and element 1 while
    /// paused, so the array needs at least two sprites.
    /// </summary>
    public Sprite[] spritePlayPause;

    /// <summary>
    /// Last CurrentTime the server is known to hold; set in Awake, by SetServerPlayTime and after
    /// successful play-time, company-data, arrival and maintenance replies. UpdatePlayTime and the
    /// exit paths compare against it to skip a save when the clock has not moved.
    /// </summary>
    private int server_play_time = 0;
    /// <summary>
    /// Speed in effect when Timer stopped for the month start; the UPDATE_COMPANY_DATA reply
    /// resumes with it, since StopTimer itself leaves game_speed at 0.
    /// </summary>
    private int prev_game_speed = 0;
    // 배의 상태가 변경이 된 것이 있으면 true. 각각 항목에서의 갱신필요 여부를 판단함.
    private bool ship_status_change = false;
    // 게임 서버로부터의 응답 이후에 플레이가 강제 종료될 경우 처리토록 함.
    // 0 : 강제 종료 사유 없음.
    // 1 : EXIT_BUTTON
    // 2 : RELOGIN
    // 3 : APP_EXIT
    private int exit_type = 0;

    /// <summary>
    /// True between StartTimer and StopTimer; Update advances time only while this is set and
    /// game_speed is positive, and Timer ends its sub-step loop as soon as a handler clears it.
    /// </summary>
    private bool is_playing = false;
    /// <summary>
    /// Real seconds accumulated since the last Timer call; Update drains it in 0.08-second steps,
    /// so a long frame runs several Timer calls in a row.
    /// </summary>
    private float elapsed_time = 0;
    /// <summary>
    /// Written by StopTimer and read by ResumeTimer, OnPlayPause and OnSceneLoaded when a paused
    /// clock is started again.
    /// </summary>
    private int saved_game_speed = 0;

    /// <summary>
    /// Fetched once in Awake so UpdateView can dim disabled buttons to half alpha; each of the
    /// three buttons needs a CanvasGroup component.
    /// </summary>
    private CanvasGroup cg_btn_play_pause;
    private CanvasGroup cg_btn_minus;
    private CanvasGroup cg_btn_plus;

    // 화면 전환 직전의 씬의 이름
    private string pre_scene_name = string.Empty;
    /// <summary>
    /// Starts true, so the first ProcessRegularOperationDelay pass tries to dispatch every idle
    /// auto-routed ship; ProcessLongContract and SetIsLongContractUpdated set it again when new
    /// cargo may be waiting, and the end of each ProcessRegularOperationDelay pass clears it.
    /// </summary>
    private bool is_long_contract_updated = true;

    // 시간제어 버튼 사용 가능 여부
    private bool is_time_ctrl_btn_enabled = true;


    /// <summary>
    /// Registers the timer in g.game_timer, caches the button CanvasGroups, subscribes
    /// OnSceneLoaded and treats the loaded clock as already saved on the server.
    /// </summary>
    void Awake()
    {
        // 개체를 한번만 만들도록 함.
        if (awake_count > 0)
            return;

        // Instances created while awake_count is above zero stop at the check above, so they never
        // become g.game_timer and never receive scene callbacks; the Title scene resets the count.
        awake_count++;

        g.game_timer = this;

        cg_btn_play_pause = buttonPlayPause.GetComponent<CanvasGroup>();
        cg_btn_minus = buttonMiunsSpeed.GetComponent<CanvasGroup>();
        cg_btn_plus = buttonPlusSpeed.GetComponent<CanvasGroup>();

        SceneManager.sceneLoaded += OnSceneLoaded;

        // Taking the loaded time as the server value means UpdatePlayTime sends nothing until at
        // least one tick has passed.
        server_play_time = g.gl.CurrentTime;
        // With no saved speed, ResumeTimer does nothing until a stop records one, and OnPlayPause
        // falls back to speed 1 through Mathf.Max.
        saved_game_speed = 0;

        // Sets g.gl.IsNewLicense from the loaded user's experience and trust before any tick runs.
        CheckNewLicense();
    }


    void OnDestroy()
    {
        // Unsubscribes so a destroyed timer is not called on later scene loads.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }


    void Update()
    {
        // Ship sprites move every frame for smooth motion, while simulation ticks happen in fixed
        // 0.08-second steps independent of frame rate. Example: at speed 1 that is 12.5 ticks per
        // real second, so a 100-tick game day takes 8 seconds; at speed 4 it takes 2 seconds.
        if (is_playing == true && game_speed > 0)
        {
            if (g.gm_mgr != null)
            {
                g.gm_mgr.UpdateShipPosition();
                g.gm_mgr.UpdateSpaceUserShipPosition();
            }

            elapsed_time += Time.deltaTime;
            // Drains the accumulator in fixed steps; a 0.2-second frame gives two Timer calls and
            // leaves 0.04 for the next frame. If a StopTimer happens inside Timer, game_speed is 0
            // and any remaining calls in this loop run no ticks.
            while (elapsed_time >= 0.08f)
            {
                elapsed_time -= 0.08f;
                Timer();
            }
        }
    }


    /// <summary>
    /// Reacts to each scene change: entering GameMain decides whether the clock runs, Port may stop
    /// it, Port and BuyShip hide the speed buttons, and Title resets awake_count. pre_scene_name,
    /// written at the end, tells a first entry (from nothing or Title) apart from a return from
    /// another screen.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name.Equals("GameMain"))
        {
            // First entry after login: finished voyages and finished orders are put into the
            // action list once.
            if (string.IsNullOrEmpty(pre_scene_name) || pre_scene_name.Equals("Title"))
            {
                if (g.gl.IsGameEnd == false)
                    InitShipAction();
            }

            // Each of these blocks auto-start: a pending entry in the action list, a docked ship
            // not on auto-route, or a ship with an open event; CheckShipEventTriggered also
            // reopens those event windows as a side effect.
            bool is_ship_action_exist = g.ship_action_list_vc.IsActionExist();
            bool is_anchor_ship_exist = CheckAnchorShipExist();
            bool is_ship_event_triggered = CheckShipEventTriggered();
            bool is_auto_timeplay = (g.gl.AutoTimePlay == true || g.gl.TutorialOn == true);
            // Time auto-runs only while the channel's allowed time is ahead of the clock, nothing
            // needs attention, auto play or the tutorial is on, the user owns at least one ship
            // and the game has not ended.
            if (g.gl.CurrentTime < g.gl.ChannelProceedTime
                && is_ship_action_exist == false && is_anchor_ship_exist == false && is_ship_event_triggered == false
                && is_auto_timeplay == true && g.gl.User.ship_num > 0 && g.gl.IsGameEnd == false)
            {
                // 1배속으로 타이머 기동
                if (string.IsNullOrEmpty(pre_scene_name) || pre_scene_name.Equals("Title"))
                {
                    // The speed must be set before StartTimer, which does not touch it; a 0 speed
                    // would leave a started timer that Update never advances.
                    game_speed = 1;
                    StartTimer();
                }
                else
                {
                    // 정지 직전의 배속으로 재기동한다.
                    if (game_speed == 0)
                    {
                        // Returning from another screen resumes at the speed recorded by the last
                        // StopTimer, or 1 when that record is 0.
                        int saved_speed = Mathf.Max(1, saved_game_speed);
                        SetGameSpeed(saved_speed);
                    }
                }
            }
            else
            {
                // On first entry the timer is not running yet, so only the speed is cleared; on a
                // return SetGameSpeed(0) goes through StopTimer, which records the speed and saves
                // play time.
                if (string.IsNullOrEmpty(pre_scene_name) || pre_scene_name.Equals("Title"))
                {
                    // 타이머 정지
                    game_speed = 0;
                }
                else
                {
                    if (game_speed > 0)
                        SetGameSpeed(0);
                }

                // Runs the order, arrival and maintenance checks once even though time is stopped,
                // so ships that became due are handled on entering the main screen.
                if (g.gl.IsGameEnd == false)
                    CheckShipStatus();
            }

            ShowChangeTimeSpeedButton(true);

            // Keeps the water animation in step with the clock: waves move at the current speed
            // and freeze while paused.
            if (g.water_animator != null)
            {
                if (game_speed > 0)
                {
                    g.water_animator.SetWaveSpeed(game_speed);
                }
                else
                {
                    g.water_animator.Pause();
                }
            }

            UpdateView();

            if (g.game_main_vc != null)
                g.game_main_vc.UpdateShipList();

            // The action list indicator is hidden while the login bonus is shown, unless the
            // tutorial is running.
            bool is_view_active = (g.gl.IsLoginBonus == false || g.gl.TutorialOn == true);

            // 배의 행동 인디케이터 표시 여부를 설정한다.
            if (g.ship_action_list_vc != null)
                g.ship_action_list_vc.SetVisible(is_view_active);

            // After game end the time buttons are locked; SetTimeControlButtonEnable redraws them
            // in the disabled state.
            if (g.gl.IsGameEnd == true)
                SetTimeControlButtonEnable(false);
        }
        else if (scene.name.Equals("Port"))
        {
            // Entering a port stops time if any ship at the selected port is docked or in
            // maintenance (status 0 or 2), so the player can act on it while the clock is still;
            // StopTimer(0) skips the play-time save.
            bool is_departing_ship_exist = false;
            for (int i = 0; i < g.gl.User.ship_num; i++)
            {
                // 해당 배가 출발준비 중인지의 상태를 검사한다.
                if (g.gl.UserShip[i].status == 0 || g.gl.UserShip[i].status == 2)
                {
                    if (g.gl.UserShip[i].port[1] == g.gl.SelectedPortIdx)
                    {
                        is_departing_ship_exist = true;
                        break;
                    }
                }
            }

            // Stops only a running clock, so a second stop does not overwrite saved_game_speed
            // with 0.
            if (game_speed > 0 && is_departing_ship_exist == true)
                StopTimer(0);

            ShowChangeTimeSpeedButton(false);
        }
        else if (scene.name.Equals("BuyShip"))
        {
            ShowChangeTimeSpeedButton(false);
        }
        else if (scene.name.Equals("Title"))
        {
            // Lets the next GameTimer's Awake register itself after returning to Title; the static
            // game_speed keeps its value.
            awake_count = 0;
        }

        // Runs for every scene, including after the GameMain branch already called it, so the play
        // button shows the final state.
        UpdateView();

        // Stored after handling so the next load can tell a first entry from a return.
        pre_scene_name = scene.name;
    }


    void OnApplicationPause(bool pause)
    {
        // When the app goes to background, unsaved play time is pushed to the server; nothing is
        // done on resume.
        if (pause)
            UpdatePlayTime();
    }


    void OnApplicationFocus(bool focus)
    {
        // On regaining focus the server time and the channel's allowed time are requested again,
        // since both can change while away; the GET_SERVER_TIME branch applies them.
        if (focus)
        {
            // Request bodies join fields with a backtick and a space, the same separator the
            // replies are split on.
            string postData = String.Format("{0}` {1}", g.gl.UserID, g.gl.Passwd);
            RequestToServer("info/get_server_time.php", postData, true, (int)REQUEST.GET_SERVER_TIME);
        }
    }


    /// <summary>
    /// Redraws the time controls from game_speed and is_time_ctrl_btn_enabled only, changing no
    /// game state, so every path that alters the speed can call it again afterwards.
    /// </summary>
    void UpdateView()
    {
        int play_state;

        // play_state - 0 : play 상태, 1 : pause 상태
        play_state = game_speed > 0 ? 0 : 1;

        imagePlayPause.sprite = spritePlayPause[play_state];

        // Kills any running scale tween and resets the scale first, so repeated calls don't stack
        // loops and a resumed button does not stay enlarged.
        imagePlayPause.transform.DOKill();
        imagePlayPause.transform.localScale = Vector3.one;

        if (play_state == 1)
        {
            // The pulse runs only on GameMain while the channel still allows more time and the
            // game has not ended, i.e. only when pressing play could actually start the clock.
            if (SceneManager.GetActiveScene().name.Equals("GameMain") && g.gl.CurrentTime < g.gl.ChannelProceedTime && g.gl.IsGameEnd == false)
                imagePlayPause.transform.DOScale(1.16f, 0.5f).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo);
        }

        buttonPlayPause.interactable = is_time_ctrl_btn_enabled;
        cg_btn_play_pause.alpha = is_time_ctrl_btn_enabled ? 1f : 0.5f;

        // Minus is off at speed 1 or below because OnChangeGameSpeed never halves below 1; plus is
        // off at Max_Speed; both are off while the time controls are locked.
        if (game_speed <= 1 || is_time_ctrl_btn_enabled == false)
        {
            buttonMiunsSpeed.interactable = false;
            cg_btn_minus.alpha = 0.5f;
        }
        else
        {
            buttonMiunsSpeed.interactable = true;
            cg_btn_minus.alpha = 1f;
        }

        if (game_speed == Max_Speed || is_time_ctrl_btn_enabled == false)
        {
            buttonPlusSpeed.interactable = false;
            cg_btn_plus.alpha = 0.5f;
        }
        else
        {
            buttonPlusSpeed.interactable = true;
            cg_btn_plus.alpha = 1f;
        }
    }


    /// <summary>
    /// Locks or unlocks all time buttons, as OnSceneLoaded does after game end; the flag holds
    /// until called again.
    /// </summary>
    public void SetTimeControlButtonEnable(bool enable)
    {
        is_time_ctrl_btn_enabled = enable;
        UpdateView();
    }


    /// <summary>
    /// Only the speed buttons are hidden; the play/pause button stays visible on every screen.
    /// </summary>
    void ShowChangeTimeSpeedButton(bool show)
    {
        buttonMiunsSpeed.gameObject.SetActive(show);
        buttonPlusSpeed.gameObject.SetActive(show);
    }


    // 게임 스피드를 설정하고 play 상태일 경우에는 running 상태를 재시작 함
    void SetGameSpeed(int speed)
    {
        // Starts or stops the timer only on transitions to or from 0; a change between two
        // positive speeds just alters how many ticks each Timer call runs. Starting from 0
        // succeeds only on GameMain with channel time left; otherwise game_speed is put back to 0.
        int prev_speed = game_speed;
        game_speed = speed;

        if (prev_speed != game_speed)
        {
            if (game_speed == 0)
            {
                // Puts the old speed back so StopTimer copies it into saved_game_speed before
                // zeroing; StopTimer(1) also saves play time.
                game_speed = prev_speed; // StopTimer이 정지 직전의 배속을 백업하도록 함
                StopTimer(1);
            }
            else
            {
                if (prev_speed == 0)
                {
                    if (g.gl.CurrentTime < g.gl.ChannelProceedTime)
                    {
                        // 현재 화면이 GameMain 일때만 시간 진행
                        if (SceneManager.GetActiveScene().name.Equals("GameMain"))
                        {
                            StartTimer();
                        }
                        else
                        {
                            // Off GameMain the request is dropped and the speed returns to 0, so
                            // time never runs behind another screen.
                            game_speed = 0;
                        }
                    }
                    else
                        game_speed = 0;
                }
            }
        }

        // Animation, buttons and ship list are refreshed even when the speed did not change, so a
        // same-speed call still redraws.
        if (g.water_animator != null)
        {
            if (game_speed > 0)
            {
                g.water_animator.SetWaveSpeed(game_speed);
            }
            else
            {
                g.water_animator.Pause();
            }
        }

        UpdateView();

        if (g.game_main_vc != null)
            g.game_main_vc.UpdateShipList();
    }


    public static int GetGameSpeed()
    {
        // Lets other classes read the speed without a timer reference.
        return game_speed;
    }

    public void SetServerPlayTime(int play_time)
    {
        // Records a CurrentTime the server already holds, so UpdatePlayTime and the exit paths
        // skip a save until time moves past it.
        server_play_time = play_time;
    }


    public void StartTimer()
    {
        // Does nothing if already playing; otherwise resets the accumulator so the first tick is a
        // full 0.08 seconds away, re-enables Update, keeps the screen awake and runs the per-tick
        // checks once. It never sets game_speed, so callers must set a positive speed first.
        if (is_playing == false)
        {
            is_playing = true;
            elapsed_time = 0;
            this.enabled = true;

            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // Runs the status and event checks at once, so a ship that became due while paused is
            // handled before any time passes.
            DoAtEverySecond();
        }
    }


    public void StopTimer(int update_play_time)
    {
        // Pass 1 to also send the play-time save through UpdatePlayTime; any other value skips it.
        // Because the speed is copied unconditionally, a second call while already stopped records
        // 0; OnPlayPause and OnSceneLoaded then fall back to speed 1, while ResumeTimer does
        // nothing.
        is_playing = false;

        // game_speed가 0으로 될 때 백업해줘서 재실행시 원래 배속으로 재 가동되도록함.
        saved_game_speed = game_speed;

        game_speed = 0;
        // Disabling the component stops Update calls entirely; StartTimer re-enables it.
        this.enabled = false;

        // 타이머가 정지되어 있을 때는 무조건 정지되어 있는 형태로 이미지를 보여준다.
        UpdateView();

        // Gives screen sleep back to the system setting that StartTimer overrode.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        if (g.water_animator != null)
            g.water_animator.Pause();

        if (g.game_main_vc != null)
            g.game_main_vc.UpdateShipList();

        if (update_play_time == 1)
        {
            UpdatePlayTime();
        }
    }


    public void ResumeTimer(bool force_play)
    {
        // autoTimePlay == true   ==> 진행 선택
        // autoTimePlay == false  ==> 정지 선택
        bool is_timer_running = (g.gl.AutoTimePlay || force_play == true);

        // Resumes only on GameMain, when auto play is on or force_play is set, a speed was
        // recorded, the user owns ships and no subview is open; any other case leaves the clock
        // stopped.
        if (SceneManager.GetActiveScene().name.Equals("GameMain")
            && is_timer_running == true 
            && saved_game_speed > 0
            && g.gl.User.ship_num > 0
            && g.game_mgr.IsSubviewExist() == false)
        {
            // game_speed가 0으로 될 때 백업해둔값으로 재실행해 줌
            SetGameSpeed(saved_game_speed);
            // Clearing the record makes a second call do nothing until another stop.
            saved_game_speed = 0;
        }
    }


    /// <summary>
    /// Each tick runs in a fixed order: dispatch idle auto-routed ships, advance the clock one
    /// unit, on day boundaries handle the calendar, month start, contracts and licenses, on every
    /// tenth unit apply wear, then handle auto-route arrivals, the per-tick checks and other users'
    /// ships, and finally stop at the channel limit. Any step may stop the timer, which ends the
    /// loop.
    /// </summary>
    void Timer()
    {
        for (int i = 0; i < game_speed; i++)
        {
            // Reset per tick; ProcessRegularOperationDelay and ProcessRegularOperation set it to
            // ask for one combined UI refresh at the end of this tick.
            ship_status_change = false;

            // Runs before the clock moves, so the maintain_ready and navigate_ready flags set by
            // ProcessRegularOperation in the previous tick are consumed before this function
            // clears them.
            ProcessRegularOperationDelay();

            // CurrentTime packs year*1000000 + month*10000 + day*100 + a unit count, so the last
            // two digits count units within a day and 100 ticks make one day.
            g.gl.CurrentTime += 1;

            // 하루가 경과할 때
            if (g.gl.CurrentTime % 100 == 0)
            {
                // Decodes the packed value once the unit digits roll over. Example: year 3, month
                // 1, day 31, unit 99 is 3013199; one more tick gives 3013200, decoded as month 1
                // day 32, which the check below turns into month 2 day 1, stored as 3020100.
                // February has 29 days when the year divides by 4 and 28 otherwise.
                int year = g.gl.CurrentTime / 1000000;
                int month = (g.gl.CurrentTime % 1000000) / 10000;
                int day = (g.gl.CurrentTime % 10000) / 100;

                // 월말이 지나면 다음 달 1일로 갱신됨.
                if(((month == 1 || month == 3 || month == 5 || month == 7 || month == 8 || month == 10 || month == 12) && day == 32)
                    || ((month == 4 || month == 6 || month == 9 || month == 11) && day == 31) || (month == 2 && (year % 4 == 0 && day == 30 ||  year % 4 != 0 && day == 29)))
                {
                    day = 1;
                    month = month + 1;
                    if (month == 13)
                    {
                        month = 1;
                        year = year + 1;
                    }
                }
                // Rewriting also leaves the unit digits at 00, as they already are at this point.
                g.gl.CurrentTime = year * 1000000 + month * 10000 + day * 100;

                g.money_vc.UpdateDate();

                // 매 달 갱신됨.
                if(day == 1)
                {
                    // Month start: the speed is kept in prev_game_speed because StopTimer leaves
                    // game_speed at 0, and the company-data reply resumes with it once the server
                    // has settled the month.
                    prev_game_speed = game_speed;
    
                    // StopTimer(0) skips the play-time save because the company-data request
                    // carries CurrentTime itself and its reply updates server_play_time.
                    StopTimer(0);
                    UpdateCompanyData();
                }

                // 장기계약 처리
                ProcessLongContract();

                // Open long-term contract screens are redrawn once a day after ProcessLongContract
                // may have changed statuses, periods and penalties.
                if (g.long_term_contract_list_vc != null) g.long_term_contract_list_vc.UpdateScrollView();
                if (g.long_term_contract_detail_vc != null) g.long_term_contract_detail_vc.updateView();

                // 신규 면허 수여 조건 검사
                CheckNewLicense();
                if (g.money_vc != null) g.money_vc.UpdateViewAtEveryDay();
                if (g.game_main_vc != null) g.game_main_vc.UpdateShipList();
                g.game_mgr.CheckNewNewsAlarm();

                // In PlayMode 1 CheckNewPort runs every day, and the map's port dots are rebuilt
                // only when it reports a new port.
                if (g.gl.PlayMode == 1)
                {
                    // 신규 항구가 등장하는 경우에 항구에 대한 Dots를 갱신해줌
                    bool isNewPort = g.game_mgr.CheckNewPort();
                    if (isNewPort == true && g.gm_mgr != null)
                        g.gm_mgr.UpdatePortDots();
                }
            }

            // Wear runs on every tenth unit, ten times per game day.
            if (g.gl.CurrentTime % 10 == 0)
            {
                UpdateShipLifetimeAndMaintenance();

                if (g.ship_detail1_vc != null)
                    g.ship_detail1_vc.UpdateView();

                // Refreshes the maintenance gauge of the port's ship panel only while that panel
                // is shown.
                if ((g.port_vc != null) && (g.port_vc._ShipInfo != null)
                    && (g.port_vc._ShipInfo.gameObject.activeSelf == true))
                {
                    g.port_vc._ShipInfo.updateMaintenanceState();
                }
            }

            // Auto-route arrivals are handled after the clock moves, so a ship due at this unit
            // arrives in this tick.
            ProcessRegularOperation();

            // Despite the name, these checks run once per tick, so their frequency scales with
            // game speed.
            DoAtEverySecond();

            ProcessSpaceUserShip();

            // Reaching the channel's allowed time stops and saves; the message depends on PlayMode
            // and on whether the overall play end has passed, and in PlayMode 1 at or past the end
            // none is shown.
            if (g.gl.CurrentTime >= g.gl.ChannelProceedTime)
            {
                StopTimer(1);

                if (g.gl.PlayMode == 0)
                {
                    if (g.gl.CurrentTime >= g.gl.PlayEndTime)
                        ShowMessageBox((int)SHOW_MB_TYPE.OK, 46);
                    else
                        ShowMessageBox((int)SHOW_MB_TYPE.OK, 41);
                }
                else
                {
                    if (g.gl.CurrentTime < g.gl.PlayEndTime)
                        ShowMessageBox((int)SHOW_MB_TYPE.OK, 47);
                }
            }

            // One combined refresh of money, ship list and contract views per tick in which a
            // ship's status changed.
            if (ship_status_change == true)
            {
                g.money_vc.UpdateValue();

                if (g.game_main_vc != null)
                    g.game_main_vc.UpdateShipList();

                if (g.long_term_contract_list_vc != null) g.long_term_contract_list_vc.updateView();
                if (g.long_term_contract_detail_vc != null) g.long_term_contract_detail_vc.updateView();
            }

            // Wake effects follow ship positions once per tick rather than per frame.
            if (g.gm_mgr != null)
            {
                // 배 항적 갱신
                g.gm_mgr.UpdateShipWakeEffect();
                g.gm_mgr.UpdateSpaceUserShipWakeEffect();
            }

            // 이벤트 발동에 의해 타이머가 정지할 수도 있으므로 처리 단계를 정지시켜준다.
            if (is_playing == false)
                break;
        }
    }


    bool InitShipAction()
    {
        // Adds an action-list entry for every ship whose voyage finished (status 3) or whose order
        // finished (status -1) and returns whether any was added.
        bool action_exist = false;

        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            // 항해완료인 배
            if (g.gl.UserShip[i].status == 3)
            {
                ShowShipAction(g.gl.UserShip[i].idx, ShipActionListUnit.ShipActionType.NavigationDone);
                action_exist = true;
            }
            // 주문건조가 완료된 배
            else if (g.gl.UserShip[i].status == -1)
            {
                ShowShipAction(g.gl.UserShip[i].idx, ShipActionListUnit.ShipActionType.OrderDone);
                action_exist = true;
            }
        }

        return action_exist;
    }


    bool CheckAnchorShipExist()
    {
        // True if at least one ship is docked (status 0) and not on auto-route; OnSceneLoaded then
        // keeps time stopped.
        bool anchor_ship_exist = false;

        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            if (g.gl.UserShip[i].status == 0 && g.gl.UserShip[i].regular_operation == 0)
            {
                anchor_ship_exist = true;
                break;
            }
        }

        return anchor_ship_exist;
    }


    // 시간이 매 초 경과함에 따라 매번 검사 되어야 할 항목들을 체크한다.
    void DoAtEverySecond()
    {
        // Redraws the clock, runs the order, arrival and maintenance checks, then the voyage event
        // checks, and animates storm icons; any of these may stop the timer, and Timer checks
        // is_playing afterwards.
        g.money_vc.UpdateColock();

        // 배의 상태의 완료여부 검사
        CheckShipStatus();

        // 운행중인 배에 대한 이벤트의 가동 검사
        CheckShipEvent();

        // 폭풍 아이콘 애니메이션
        if (g.gm_mgr != null)
            g.gm_mgr.UpdateStormIcon();
    }


    // 항해완료, 주문건조 완료 같은 배의 상태를 검사한다.
    void CheckShipStatus()
    {
        // 주문건조가 완료되었는지 체크한다.
        CheckOrderShipDone();

        // 항해한 목적지에 도착하였는지를 체크한다.
        CheckShipNavigateDone();

        // 배의 정비가 완료되었는지 체크한다.
        CheckShipMaintainDone();
    }


    // 주문건조 완료 검사
    void CheckOrderShipDone()
    {
        // Looks for a ship under construction (status -2) whose completion time has passed,
        // skipping arrival_time 0; only the first such ship is reported per call, and time stops
        // with a play-time save.
        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            if (g.gl.UserShip[i].status == -2
                && g.gl.UserShip[i].arrival_time != 0
                && g.gl.CurrentTime >= g.gl.UserShip[i].arrival_time)
            {
                ShowShipAction(g.gl.UserShip[i].idx, ShipActionListUnit.ShipActionType.OrderDone);
                StopTimer(1);

                break;
            }
        }
    }


    // 도착했는지 검사
    void CheckShipNavigateDone()
    {
        // Handles manually sailed ships (regular_operation 0) whose arrival time has passed. Time
        // stops first; a sailing ship bound for a port with a strike in the news is held back,
        // otherwise the server is asked to complete the voyage and the NAVIGATE_DONE reply pays
        // out. The loop does not break, so several ships due at once each send a request.
        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            if (g.gl.UserShip[i].IsOnRoute() && g.gl.UserShip[i].regular_operation == 0
                && g.gl.UserShip[i].arrival_time != 0
                && g.gl.UserShip[i].arrival_time <= g.gl.CurrentTime)
            {
                StopTimer(0);

                int strike_news_idx = -1;

                // Only a ship in status 1 is checked for a strike; a ship already waiting at sea
                // (status 5) goes straight to completion.
                if (g.gl.UserShip[i].status == 1)
                    strike_news_idx = g.game_mgr.CheckPortStrike(g.gl.UserShip[i].port[1]);

                // 파업에 걸려서 정박 불가능한 경우 뉴스에 정한 시간만큼 지연 정박되도록 함.
                if (strike_news_idx >= 0)
                {
                    // Strike delay: the ship waits at sea (status 5), arrival moves later by the
                    // news entry's arg[3] seconds, the event time is set to that new arrival and
                    // arg[2] is kept in event_arg0 for the event window.
                    g.gl.UserShip[i].status = 5;
                    g.gl.UserShip[i].arrival_time = DateFunc.addSecToDate(g.gl.UserShip[i].arrival_time, g.gl.News[strike_news_idx].arg[3]);
                    g.gl.UserShip[i].event_type = 2;
                    g.gl.UserShip[i].event_time = g.gl.UserShip[i].arrival_time;
                    g.gl.UserShip[i].event_period = g.gl.News[strike_news_idx].arg[3];
                    g.gl.UserShip[i].event_arg0 = g.gl.News[strike_news_idx].arg[2];

                    LoadEventVC(g.gl.UserShip[i].event_type, i);
                }
                else
                {
                    // 배가 도착한 경우에는 서버에 항해완료 요청을 날린다.
                    string postData = String.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}` {7}", Global.GetRequestID(), g.gl.UserShip[i].idx, g.gl.UserShip[i].int_lifetime,
                                                                    g.gl.UserShip[i].int_maintenance, g.gl.UserShip[i].int_fuel_level, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
                    // Lifetime, maintenance and fuel are sent so the server stores the values
                    // reached at arrival; the reply carries the ship idx back.
                    RequestToServer("ship/navigate_done_2.php", postData, true, (int)REQUEST.NAVIGATE_DONE);
                }
            }
        }
    }


    // 배의 정비 완료 여부를 판단함.
    void CheckShipMaintainDone()
    {
        // For manually handled ships in maintenance (status 2) whose end time has passed, stops
        // time and asks the server to finish; the MAINTAIN_DONE reply sets the status and the
        // maintenance value the server returns. Auto-routed ships finish locally in
        // ProcessRegularOperation instead.
        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            if (g.gl.UserShip[i].status == 2 && g.gl.UserShip[i].regular_operation == 0
                && g.gl.UserShip[i].maintenance_end_time != 0
                && g.gl.UserShip[i].maintenance_end_time <= g.gl.CurrentTime)
            {
                StopTimer(0);

                string postData = String.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), g.gl.UserShip[i].idx, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
                RequestToServer("ship/maintain_done_1.php", postData, true, (int)REQUEST.MAINTAIN_DONE);
            }
        }
    }


    // 배의 항해 중에 발생하는 이벤트를 체크함.
    void CheckShipEvent()
    {
        // For a sailing ship (status 1), a due hidden-fee or pirate event stops time and asks the
        // server to trigger it, and the TRIGGER_EVENT reply opens the window; an event of type -3
        // is only cleared when due. For a ship waiting at sea (status 5), a due hidden-fee or
        // pirate event ends the wait and the ship sails on with its event fields cleared.
        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            // 항해 중인 배
            if (g.gl.UserShip[i].status == 1)
            {
                if (g.gl.UserShip[i].event_type == (int)SHIP_EVENT_TYPE.HIDDEN_FEE)
                {
                    if (g.gl.UserShip[i].event_time <= g.gl.CurrentTime)
                    {
                        StopTimer(0);

                        string postData = String.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), g.gl.UserShip[i].idx,
                                                                        g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
                        RequestToServer("ship/trigger_event.php", postData, true, (int)REQUEST.TRIGGER_EVENT);
                    }
                }
                else if (g.gl.UserShip[i].event_type == (int)SHIP_EVENT_TYPE.PIRATE_EMERGENCY)
                {
                    if (g.gl.UserShip[i].event_time <= g.gl.CurrentTime)
                    {
                        StopTimer(0);

                        string postData = String.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), g.gl.UserShip[i].idx,
                                                                        g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
                        RequestToServer("ship/trigger_event.php", postData, true, (int)REQUEST.TRIGGER_EVENT);
                    }
                }
                else if (g.gl.UserShip[i].event_type == -3)
                {
                    if (g.gl.UserShip[i].event_time <= g.gl.CurrentTime)
                    {
                        // Clears the event without a window or a stop; only the selected ship's
                        // summary is redrawn.
                        g.gl.UserShip[i].event_type = 0;
                        g.gl.UserShip[i].event_time = 0;
                        g.gl.UserShip[i].event_period = 0;
                        g.gl.UserShip[i].event_arg0 = 0;

                        if (g.game_main_vc != null && i == g.gl.SelectedShipIdx)
                            g.game_main_vc.UpdateShipSimple(i);
                    }
                }
            }
            // 해상에서 대기 중인 배
            else if (g.gl.UserShip[i].status == 5)
            {
                if (g.gl.UserShip[i].event_type == (int)SHIP_EVENT_TYPE.HIDDEN_FEE)
                {
                    if (g.gl.UserShip[i].event_time <= g.gl.CurrentTime)
                    {
                        // Back to sailing: gm_mgr rebuilds the ship's path and marker so it moves
                        // again on the map.
                        g.gl.UserShip[i].status = 1;
                        g.gl.UserShip[i].event_type = 0;
                        g.gl.UserShip[i].event_time = 0;
                        g.gl.UserShip[i].event_period = 0;
                        g.gl.UserShip[i].event_arg0 = 0;

                        // 항해 가능한 상태로 변경
                        if (g.gm_mgr != null)
                        {
                            g.gm_mgr.SetShipNavigation(i);
                            g.gm_mgr.SetShipStatus(i);
                        }

                        if (g.game_main_vc != null)
                        {
                            g.game_main_vc.UpdateShipList();

                            if (i == g.gl.SelectedShipIdx)
                                g.game_main_vc.UpdateShipSimple(i);
                        }
                    }
                }
                else if (g.gl.UserShip[i].event_type == (int)SHIP_EVENT_TYPE.PIRATE_EMERGENCY)
                {
                    if (g.gl.UserShip[i].event_time <= g.gl.CurrentTime)
                    {
                        g.gl.UserShip[i].status = 1;
                        g.gl.UserShip[i].event_type = 0;
                        g.gl.UserShip[i].event_time = 0;
                        g.gl.UserShip[i].event_period = 0;
                        g.gl.UserShip[i].event_arg0 = 0;

                        // 항해 가능한 상태로 변경
                        if (g.gm_mgr != null)
                        {
                            g.gm_mgr.SetShipNavigation(i);
                            g.gm_mgr.SetShipStatus(i);
                        }

                        if (g.game_main_vc != null)
                        {
                            g.game_main_vc.UpdateShipList();

                            if (i == g.gl.SelectedShipIdx)
                                g.game_main_vc.UpdateShipSimple(i);
                        }
                    }
                }
            }
        }
    }


    // 운행중인 배의 이벤트 발생 여부 판단
    bool CheckShipEventTriggered()
    {
        // Reopens the event window for every ship in status 4 and returns whether any exists; the
        // loop does not break, so several windows can open.
        bool triggered = false;

        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            // 이벤트 발생이 감지된 경우
            if (g.gl.UserShip[i].status == 4)
            {
                triggered = true;
                LoadEventVC(g.gl.UserShip[i].event_type, i);
            }
        }

        return triggered;
    }


    // 배의 내구도, 정비도, 연료를 감소시킴
    void UpdateShipLifetimeAndMaintenance()
    {
        // ship_life_time_decrease_index
        int[] life_time_dec = { 212, 221, 235, 251, 276, 326 };
        // Both tables are indexed by the ship's speed level, so speed must be 0 to 5; a sailing
        // ship loses one entry of each per call, ten times per game day.
        int[] maintenance_dec = { 2100, 2300, 2600, 3000, 4500, 7000 };

        // Snapshot so the alarm sound plays at the end only when this pass raised the first new
        // alarm.
        bool before_new_alarm = g.gl.IsNewAlarm;

        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            // Docked (status 0) and arrived (status 3) ships lose a flat 200 lifetime per call and
            // nothing else.
            if (g.gl.UserShip[i].status == 0 || g.gl.UserShip[i].status == 3)
            {
                if (g.gl.UserShip[i].int_lifetime > 0)
                {
                    g.gl.UserShip[i].int_lifetime = g.gl.UserShip[i].int_lifetime - 200;
                    // Lifetime run out in port clears auto-routing and both ready flags, so
                    // ProcessRegularOperationDelay no longer dispatches the ship; the alarm window
                    // also stops time.
                    if (g.gl.UserShip[i].int_lifetime <= 0)
                    {
                        g.game_mgr.AddNewAlarm(0, 7, g.gl.CurrentTime, g.gl.UserShip[i].idx, 0, 0);
                        LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type.SHIP_LIFETIME_OVER, i);

                        // 배의 내구도가 0이하가 되면 자동배선 기능등이 초기화가 됨.
                        g.gl.UserShip[i].regular_operation = 0;
                        g.gl.UserShip[i].every_port_stop = 0;
                        g.gl.UserShip[i].navigate_ready = false;
                        g.gl.UserShip[i].maintain_ready = false;
                    }
                }
            }
            else if (g.gl.UserShip[i].IsOnRoute() == true)
            {
                if (g.gl.UserShip[i].int_lifetime > 0)
                {
                    g.gl.UserShip[i].int_lifetime -= life_time_dec[g.gl.UserShip[i].speed];

                    // Departing with maintenance below 6000000 adds extra wear. Example: departure
                    // maintenance 4000000 gives 2000000 * 0.01 / 100000 = 0.2, so at speed level 0
                    // the loss grows from 212 to 212 + 42 = 254.
                    if (g.gl.UserShip[i].int_depart_maintenance < 6000000)
                    {
                        // 이동중일 때의 내구도 패널티 (정비도가 60% 미만일 경우)
                        float lifetime_panelty = (6000000 - g.gl.UserShip[i].int_depart_maintenance) * 0.01f / 100000f;
                        g.gl.UserShip[i].int_lifetime -= (int)(life_time_dec[g.gl.UserShip[i].speed] * lifetime_panelty);
                    }

                    // Unlike the docked case, the route settings of a sailing ship are left
                    // unchanged when its lifetime runs out.
                    if (g.gl.UserShip[i].int_lifetime <= 0)
                    {
                        g.game_mgr.AddNewAlarm(0, 7, g.gl.CurrentTime, g.gl.UserShip[i].idx, 0, 0);
                        LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type.SHIP_LIFETIME_OVER, i);
                    }
                }

                if (g.gl.UserShip[i].int_maintenance > 0)
                {
                    g.gl.UserShip[i].int_maintenance -= maintenance_dec[g.gl.UserShip[i].speed];
                }

                // Fuel use scales with cargo: an empty ship burns 10% of the full-load rate and a
                // full one 100%. Example: half load gives 0.1 + 0.9 * 0.5 = 0.55 of consumption
                // times the speed factor, then times 0.1 for each call.
                if (g.gl.UserShip[i].int_fuel_level > 0)
                {
                    // 속도와 화물 적재 상태에 따른 연료 소비량
                    g.gl.UserShip[i].int_fuel_level = g.gl.UserShip[i].int_fuel_level 
                                            - (int)(g.gl.UserShip[i].int_fuel_consumption * g.gl.ShipUsedFuelBySpeed[g.gl.UserShip[i].speed] 
                                            * ( 0.1f + 0.9f * g.gl.UserShip[i].loads/g.gl.UserShip[i].dwt) * 0.1f);
                }
            }

            // Wear never drives these three values below 0.
            if (g.gl.UserShip[i].int_lifetime < 0)
                g.gl.UserShip[i].int_lifetime = 0;

            if (g.gl.UserShip[i].int_maintenance < 0)
                g.gl.UserShip[i].int_maintenance = 0;

            if (g.gl.UserShip[i].int_fuel_level < 0)
                g.gl.UserShip[i].int_fuel_level = 0;
        }

        // 새로운 알람이 발생한 경우에만 사운드를 재생함
        if (before_new_alarm == false && g.gl.IsNewAlarm == true)
            g.gl.PlayEffect(SFX.NEW_ALARM);

    }


    // 게임 play time을 서버로 갱신한다.
    void UpdatePlayTime()
    {
        // Sends the clock only when it differs from the last value the server acknowledged; the
        // reply updates server_play_time and carries out any pending exit in exit_type.
        if (g.gl.CurrentTime != server_play_time)
        {
            string postData = String.Format("{0}` {1}` {2}", g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
            RequestToServer("company/update_play_time.php", postData, true, (int)REQUEST.UPDATE_PLAY_TIME);
        }
    }


    /// <summary>
    /// With unsaved time, records the exit reason and stops with a save, and the UPDATE_PLAY_TIME
    /// reply performs the logout; with nothing to save it logs out at once. A failed save resets
    /// exit_type in ResponseErrorFromServer, so no logout follows.
    /// </summary>
    public void UpdatePlayTimeAndExit()
    {
        // 서버에 갱신되지 않은 시간이 있으면 저장을 진행함
        if (g.gl.CurrentTime != server_play_time)
        {
            exit_type = (int)SIMULATION_EXIT_CASE.EXIT_BUTTON;

            StopTimer(1);
        }
        else
        {
            g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.EXIT_BUTTON);
        }
    }


    /// <summary>
    /// Same flow as the exit button, ending in a relogin once the save is acknowledged.
    /// </summary>
    public void UpdatePlayTimeAndRelogin()
    {
        // 서버에 갱신되지 않은 시간이 있으면 저장을 진행함
        if (g.gl.CurrentTime != server_play_time)
        {
            exit_type = (int)SIMULATION_EXIT_CASE.RELOGIN;

            StopTimer(1);
        }
        else
        {
            g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.RELOGIN);
        }
    }


    /// <summary>
    /// Same flow, ending in Application.Quit once the save is acknowledged.
    /// </summary>
    public void UpdatePlayTimeAndQuit()
    {
        // 서버에 갱신되지 않은 시간이 있으면 저장을 진행함
        if (g.gl.CurrentTime != server_play_time)
        {
            exit_type = (int)SIMULATION_EXIT_CASE.APP_EXIT;

            StopTimer(1);
        }
        else
        {
            Application.Quit();
        }
    }


    void UpdateCompanyData()
    {
        // The reply brings the new channel limit, cash, value, an optional monthly settlement,
        // fuel prices and news, and then resumes the clock.
        string postData = String.Format("{0}` {1}` {2}` {3}", Global.GetRequestID(), g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("company/update_company_data_1.php", postData, true, (int)REQUEST.UPDATE_COMPANY_DATA);
    }


    // 자동배선 중인 배의 도착 및 정비 완료를 처리한다.
    void ProcessRegularOperation()
    {
        // A sailing auto-routed ship whose arrival time has passed is either held by a port strike
        // or docks, earns its freight, credits its contract cargo and is reset for the next leg; a
        // ship in maintenance whose end time has passed is restored locally. The ready flags set
        // here are consumed by ProcessRegularOperationDelay at the start of the next tick.
        bool before_new_alarm = g.gl.IsNewAlarm;

        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            if (g.gl.UserShip[i].regular_operation == 1)
            {
                if (g.gl.UserShip[i].IsOnRoute() == true)
                {
                    // 도착시간이 되었는지를 확인한다.
                    if (g.gl.UserShip[i].arrival_time != 0 && g.gl.UserShip[i].arrival_time <= g.gl.CurrentTime)
                    {
                        // 항만 파업에 의한 도착지연 여부를 판단함
                        int strike_news_idx = -1;

                        if (g.gl.UserShip[i].status == 1)
                            strike_news_idx = g.game_mgr.CheckPortStrike(g.gl.UserShip[i].port[1]);

                        // 항만 파업에 의해 도착이 지연되는 경우
                        if (strike_news_idx >= 0 )
                        {
                            // Same strike delay as for manually sailed ships; the event window is
                            // opened after the timer stops, so it appears with the clock paused.
                            g.gl.UserShip[i].status = 5;
                            g.gl.UserShip[i].arrival_time = DateFunc.addSecToDate(g.gl.UserShip[i].arrival_time, g.gl.News[strike_news_idx].arg[3]);
                            g.gl.UserShip[i].event_type = 2;
                            g.gl.UserShip[i].event_time = g.gl.UserShip[i].arrival_time;
                            g.gl.UserShip[i].event_period = g.gl.News[strike_news_idx].arg[3];
                            g.gl.UserShip[i].event_arg0 = g.gl.News[strike_news_idx].arg[2];
                            StopTimer(0);

                            LoadEventVC(g.gl.UserShip[i].event_type, i);
                        }
                        // 일반적인 정상 입항 처리
                        else
                        {
                            int transfer_revenue = 0;
                            // Kept for the volume totals further down, since loads is cleared
                            // before they are updated.
                            int loads = g.gl.UserShip[i].loads;

                            // The ship's current-month shipments grow by the cargo, and the whole
                            // regular_fare is counted as revenue for this leg.
                            if (g.gl.UserShip[i].loads > 0)
                            {
                                g.gl.UserShip[i].shipments[0] += g.gl.UserShip[i].loads;
                                transfer_revenue += g.gl.UserShip[i].regular_fare;
                                
                                // Walks the filled slots in order; a slot with item 0 ends the
                                // walk, since ProcessRegularOperationDelay fills slots from index
                                // 0 without gaps.
                                for (int j = 0; j < g.gl.UserShip[i].contract_num; j++)
                                {
                                    if (g.gl.UserShip[i].contract_item[j] > 0)
                                    {
                                        for (int k = 0; k < g.gl.UserLongContractNum; k++)
                                        {
                                            if (g.gl.UserLongContract[k].idx == g.gl.UserShip[i].contract_id[j])
                                            {
                                                // Delivered weight counts only for contracts in
                                                // progress (status 1); reaching the yearly weight
                                                // either announces the year's end, when more periods
                                                // remain, or completes the contract (status 2).
                                                if (g.gl.UserLongContract[k].status == 1)
                                                {
                                                    g.gl.UserLongContract[k].complete_weight += g.gl.UserShip[i].contract_weight[j];

                                                    if (g.gl.UserLongContract[k].complete_weight >= g.gl.UserLongContract[k].weight_year)
                                                    {
                                                        if(g.gl.UserLongContract[k].current_period < g.gl.UserLongContract[k].period)
                                                        {
                                                            LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type.YEAR_END, k);
                                                        }
                                                        else
                                                        { 
                                                            g.gl.UserLongContract[k].status = 2;
                                                            LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type.END, k);
                                                            
                                                            // 장기계약 종료 이후 입찰가능한 장기계약건수가 변경됨.
                                                            if (g.game_main_vc != null)
                                                                g.game_main_vc.UpdateBiddingAndLongContractNum();
                                                        }
                                                    }
                                                }
                                                // Stops at the first contract with this id.
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            } 
                            

                            // Leg costs: fuel_cost is daily_cost times days at sea and docking is
                            // the model's entry_fee; maintenance_cost converts lifetime used into
                            // a share of the ship price, and fuel_cost_add prices the fuel burned
                            // at the ship's average fuel cost.
                            int fuel_cost = (int)( g.gl.ShipInfo[g.gl.UserShip[i].model].daily_cost * 
                                                        DateFunc.getDayInterval(g.gl.UserShip[i].depart_time, g.gl.UserShip[i].arrival_time) );
                            int docking_cost = g.gl.ShipInfo[g.gl.UserShip[i].model].entry_fee;
                            // Example: using 1000000 lifetime on a ship priced 10300 gives 1000000
                            // / 100000 * 10300 / 103 = 1000.
                            int maintenance_cost = (int)( (g.gl.UserShip[i].int_depart_lifetime - g.gl.UserShip[i].int_lifetime) / 100000f 
                                                                    * g.gl.ShipInfo[g.gl.UserShip[i].model].price / 103f );
                            int fuel_cost_add = (int)( (g.gl.UserShip[i].int_depart_fuel_level - g.gl.UserShip[i].int_fuel_level) / 100000f 
                                                                    * g.gl.UserShip[i].avg_fuel_cost);

                            // Only freight minus fuel and docking reaches company cash;
                            // maintenance_cost and fuel_cost_add are charged to the ship's profit
                            // record only.
                            int profit_transfer = transfer_revenue - fuel_cost - docking_cost;

                            // 이전 항해에서 적재했던 물품에 대한 정보를 초기화 해준다.
                            g.gl.UserShip[i].loads = 0;
                            g.gl.UserShip[i].regular_fare = 0;
                            g.gl.UserShip[i].contract_num = 0;
                            // Clears every cargo slot up to MaxShortContractNumInShip.
                            for (int j = 0; j < Global.MaxShortContractNumInShip; j++)
                            {
                                g.gl.UserShip[i].contract_id[j] = 0;
                                g.gl.UserShip[i].contract_item[j] = 0;
                                g.gl.UserShip[i].contract_weight[j] = 0;
                                g.gl.UserShip[i].contract_fare[j] = 0;
                            }

                            // 내구도가 0이하로 도달했는지를 검사한다.
                            if (g.gl.UserShip[i].lifetime <= 0)
                            {
                                // A worn-out ship docks and leaves auto-routing, with both ready
                                // flags cleared so it is not dispatched again.
                                g.gl.UserShip[i].status = 0;
                                // 자동배선 명령 및 출항 대기 상황을 초기화 해줌
                                g.gl.UserShip[i].regular_operation = 0;
                                g.gl.UserShip[i].every_port_stop = 0;
                                g.gl.UserShip[i].maintain_ready = false;
                                g.gl.UserShip[i].navigate_ready = false;

                                ship_status_change = true;
                            }
                            // 기항 시 정박해야 하는 경우에는 알림과 함께 타이머를 정지함
                            else if (g.gl.UserShip[i].next_port_stop_time > 0 || g.gl.UserShip[i].every_port_stop == 1)
                            {
                                // A stop was asked for this call (next_port_stop_time or
                                // every_port_stop): the ship docks, an action is listed and time
                                // stops with a save; maintain_ready still lets
                                // ProcessRegularOperationDelay handle maintenance and departure on
                                // the next tick once time runs.
                                g.gl.UserShip[i].status = 0;
                                g.gl.UserShip[i].maintain_ready = true;

                                ShowShipAction(g.gl.UserShip[i].idx, ShipActionListUnit.ShipActionType.RegularDone);
                                StopTimer(1);

                                ship_status_change = true;
                            }
                            else
                            {
                                // Normal call: the ship docks and maintain_ready hands it to the
                                // next tick's ProcessRegularOperationDelay, which tops up
                                // maintenance or sails on.
                                g.gl.UserShip[i].status = 0;
                                g.gl.UserShip[i].maintain_ready = true;
                            }

                            g.gl.UserShip[i].profit[0] += profit_transfer - maintenance_cost - fuel_cost_add;
                            // The one-time stop request is used up by this arrival;
                            // every_port_stop stays set.
                            g.gl.UserShip[i].next_port_stop_time = 0;
                            // 도착하면 배 이벤트는 자동 해제됨.
                            g.gl.UserShip[i].event_type = 0;
                            g.gl.UserShip[i].event_time = 0;
                            g.gl.UserShip[i].event_period = 0;
                            g.gl.UserShip[i].event_arg0 = 0;

                            // 항해거리
                            int distance = (int)(g.gl.RouteDistance[g.gl.UserShip[i].port[0], g.gl.UserShip[i].port[1]]);

                            // 총물동량, 총운항거리에 대해 반영해줌.
                            g.gl.UserShip[i].total_volume += loads;
                            g.gl.UserShip[i].total_distance += distance;
                            g.gl.User.total_volume += loads;
                            g.gl.User.total_distance += distance;

                            // Company value moves with cash by the same profit_transfer.
                            g.gl.User.company_cash += profit_transfer;
                            g.gl.User.company_value += profit_transfer;

                            if (i == g.gl.SelectedShipIdx && g.gm_mgr != null)
                                g.gm_mgr.ShowShipSelectionUI(true, i);

                            if (g.gm_mgr != null)
                                g.gm_mgr.SetShipStatus(i);

                            if(transfer_revenue > 0)
                            {
                                if (g.long_term_contract_list_vc != null) g.long_term_contract_list_vc.UpdateScrollView();
                                if (g.long_term_contract_detail_vc != null) g.long_term_contract_detail_vc.updateView();
                            }
                        }
                    }
                }
                else if (g.gl.UserShip[i].status == 2)
                {
                    // Maintenance of an auto-routed ship ends here without a server call;
                    // maintenance is raised to the lifetime-based target but never lowered, and
                    // navigate_ready makes the next tick dispatch the ship.
                    if (g.gl.UserShip[i].maintenance_end_time != 0 && g.gl.UserShip[i].maintenance_end_time <= g.gl.CurrentTime)
                    {
                        int target_maintenance;
                        // Target is full 10000000 while lifetime is at least 8000000 and drops by
                        // a quarter of the shortfall below that. Example: lifetime 4000000 gives
                        // 10000000 - 4000000 * 0.25 = 9000000.
                        if (g.gl.UserShip[i].int_lifetime >= 8000000)
                            target_maintenance = 10000000;
                        else
                            target_maintenance = 10000000 - (int)((8000000-g.gl.UserShip[i].int_lifetime)*0.25f);

                        if (g.gl.UserShip[i].int_maintenance < target_maintenance)
                        {
                            g.gl.UserShip[i].int_maintenance = target_maintenance;
                        }

                        // 정비가 완료되면 출항 준비 상태로 전환한다.
                        g.gl.UserShip[i].maintenance_end_time = 0;
                        g.gl.UserShip[i].status = 0;
                        g.gl.UserShip[i].navigate_ready = true;
                    }
                }
            }
        }

        // The alarm sound plays once per pass, only when this pass raised the first new alarm.
        if (before_new_alarm == false && g.gl.IsNewAlarm == true)
            g.gl.PlayEffect(SFX.NEW_ALARM);
    }


    // 자동배선 중 정박한 배의 정비 및 출항을 처리한다.
    void ProcessRegularOperationDelay()
    {
        // Acts on docked auto-routed ships (regular_operation 1, status 0). With maintain_ready it
        // either starts paid maintenance or, when maintenance already meets the target, marks the
        // ship ready to sail. When ready, or after contracts changed, it picks the next route
        // port, loads the most urgent matching contract cargo, fills the tank, pays docking and
        // departs, unless no cargo waits on this or the following leg.
        for (int i = 0; i < g.gl.User.ship_num; i++)
        {
            if (g.gl.UserShip[i].regular_operation == 1 && g.gl.UserShip[i].status == 0)
            {
                if (g.gl.UserShip[i].maintain_ready == true)
                {
                    int target_maintenance;

                    if (g.gl.UserShip[i].int_lifetime >= 8000000)
                        target_maintenance = 10000000;
                    else
                        target_maintenance = 10000000 - (8000000 - g.gl.UserShip[i].int_lifetime) / 4;

                    // Already at target: no maintenance, and the departure block below runs in
                    // this same pass.
                    if (g.gl.UserShip[i].int_maintenance >= target_maintenance)
                    {
                        g.gl.UserShip[i].maintain_ready = false; // flag reset;
                        g.gl.UserShip[i].navigate_ready = true;
                    }
                    else
                    {
                        // Status 2 makes the departure block skip this ship until
                        // ProcessRegularOperation ends the maintenance.
                        g.gl.UserShip[i].status = 2; // status = 2 : 정비 시작
                        int cost;
                        // A workshop owned at this port halves the cost. Example: raising
                        // maintenance by 2000000 on a ship priced 100000 costs 100000 * 20 *
                        // 0.0002 = 400, or 200 with a workshop.
                        if (g.gl.UserPort[g.gl.UserShip[i].port[1]].workshop > 0)
                        {
                            cost = (int)(g.gl.ShipInfo[g.gl.UserShip[i].model].price * ((target_maintenance - g.gl.UserShip[i].int_maintenance) / 100000f) * 0.0002f * 0.5f);
                        }
                        else
                        {
                            cost = (int)(g.gl.ShipInfo[g.gl.UserShip[i].model].price * ((target_maintenance - g.gl.UserShip[i].int_maintenance) / 100000f) * 0.0002f);
                        }

                        // Duration grows linearly with the maintenance to restore, 30 seconds per
                        // Global.ChangeUnit; integer division drops any remainder.
                        int sec = (((target_maintenance - g.gl.UserShip[i].int_maintenance) * 30) / Global.ChangeUnit);
                        
                        // 정비 시작 정보와 정비 완료 시간을 지정한다.
                        g.gl.UserShip[i].int_depart_maintenance = g.gl.UserShip[i].int_maintenance;
                        g.gl.UserShip[i].depart_time = g.gl.CurrentTime;
                        g.gl.UserShip[i].maintenance_end_time = DateFunc.addSecToDate(g.gl.CurrentTime, sec);

                        // Cost leaves cash, company value and this month's ship profit at once.
                        g.gl.UserShip[i].profit[0] -= cost;
                        g.gl.User.company_cash -= cost;
                        g.gl.User.company_value -= cost;

                        ship_status_change = true;
                    }
                }

                // is_long_contract_updated lets every docked auto-routed ship retry departure
                // after contracts change, even without navigate_ready.
                if (g.gl.UserShip[i].navigate_ready == true || is_long_contract_updated == true)
                {
                    // A ship with no lifetime left is never dispatched.
                    if (g.gl.UserShip[i].status == 0 && g.gl.UserShip[i].int_lifetime > 0)

                    {
                        bool at_route_port = true;
                        bool found = false;

                        ///////////////////////////////////////////
                        ////   공통 : 다음 운행에 대한 출항지 상태 판단
                        ///////////////////////////////////////////
                        int deptFromPortNum = g.gl.UserShip[i].port[1];
                        // Route ports are port[2], port[3] and optionally port[4]; a negative
                        // port[4] means a two-port route. The next port follows 2 to 3 to 4 to 2,
                        // or 2 to 3 to 2 on two-port routes. Example: docked at port[3] with
                        // port[4] = -1, the ship heads to port[2].
                        int deptToPortNum = -1;
                        int arrivToPortNum = -1;

                        if (deptFromPortNum == g.gl.UserShip[i].port[2])
                        {
                            deptToPortNum = g.gl.UserShip[i].port[3];
                        }
                        else if (deptFromPortNum == g.gl.UserShip[i].port[3])
                        {
                            if (g.gl.UserShip[i].port[4] >= 0)
                            {
                                deptToPortNum = g.gl.UserShip[i].port[4];
                            }
                            else
                            {
                                deptToPortNum = g.gl.UserShip[i].port[2];
                            }
                        }
                        else if (deptFromPortNum == g.gl.UserShip[i].port[4])
                        {
                            deptToPortNum = g.gl.UserShip[i].port[2];
                        }
                        else
                        {
                            // A ship docked off its route heads to port[2]; at_route_port false
                            // also lets it depart without cargo.
                            at_route_port = false;
                            deptToPortNum = g.gl.UserShip[i].port[2];
                        }

                        // 그 다음 기항지를 구한다.
                        if (g.gl.UserShip[i].port[4] >= 0)
                        {
                            // arrivToPortNum is the port after deptToPortNum and is used only to
                            // look ahead for cargo on the following leg.
                            if (deptToPortNum == g.gl.UserShip[i].port[2])
                            {
                                arrivToPortNum = g.gl.UserShip[i].port[3];
                            }
                            else if (deptToPortNum == g.gl.UserShip[i].port[3])
                            {
                                arrivToPortNum = g.gl.UserShip[i].port[4];
                            }
                            else
                            {
                                arrivToPortNum = g.gl.UserShip[i].port[2];
                            }
                        }
                        else
                        {
                            // On a two-port route the following leg returns to the current port;
                            // an off-route ship keeps -1, which matches no contract.
                            if(at_route_port == true)
                            {
                                arrivToPortNum = deptFromPortNum;
                            }
                        }

                        /////////////////////////////////////////////////////////////////////////
                        //// 출항지 --> 도착지 구간의 장기계약 화물을 배에 적재한다.
                        ///////////////////////////////////////////////////////////////////////
                        g.gl.UserShip[i].loads = 0;
                        // Cargo is chosen from scratch for every departure.
                        g.gl.UserShip[i].contract_num = 0;
                        g.gl.UserShip[i].regular_fare = 0;

                        // 배의 화물 슬롯수만큼 처리해줌
                        for (int j = 0; j < Global.MaxLongContractNumInShip; j++)
                        {
                            // For each slot, the eligible contract whose current period ends
                            // soonest wins; min_valid_day keeps the smallest day count seen.
                            int found_idx = -1;
                            int min_valid_day = int.MaxValue;

                            for (int k = 0; k < g.gl.UserLongContractNum; k++)
                            {
                                // 장기계약 수행을 위해 남아있는 화물의 양
                                int rest_weight = g.gl.UserLongContract[k].weight_year - g.gl.UserLongContract[k].shipment_weight;
                                // Radiation-blocking and refrigerated items need the matching ship
                                // upgrade.
                                bool can_carry = true;

                                if (Function.IsBlockingRadiationItem(g.gl.UserLongContract[k].item) && g.gl.UserShip[i].IsBlockingRadiationUpgraded() == false)
                                {
                                    can_carry = false;
                                }

                                if (Function.IsRefrigerationItem(g.gl.UserLongContract[k].item) && g.gl.UserShip[i].IsRefrigerationUpgraded() == false)
                                {
                                    can_carry = false;
                                }

                                // Eligible: waiting or running (status 0 or 1), exactly this leg,
                                // a cargo type this model may carry, weight not yet shipped this
                                // period, and the upgrade check passed.
                                if (g.gl.UserLongContract[k].status <= 1
                                    && g.gl.UserLongContract[k].port_from == deptFromPortNum && g.gl.UserLongContract[k].port_to == deptToPortNum
                                    && Function.IsValidShipment(g.gl.UserShip[i].model, g.gl.UserLongContract[k].item) 
                                    && rest_weight > 0 && can_carry == true)
                                {
                                    // 이전 j 순환문에서 선택된 장기계약이 아니어야 한다.
                                    bool duplicated = false;

                                    // Skips contracts already placed in earlier slots of this
                                    // departure, so each contract takes at most one slot per leg.
                                    for (int l = 0; l < j; l++)
                                    {
                                        if (g.gl.UserShip[i].contract_id[l] == g.gl.UserLongContract[k].idx)
                                        {
                                            duplicated = true;
                                            break;
                                        }
                                    }

                                    if (duplicated == false)
                                    {
                                        int start_time, end_year;

                                        // 운송이 시작되지 않은 장기계약은 계약일로부터 1년 후를 만료로 한다.
                                        if (g.gl.UserLongContract[k].status == 0)
                                        {
                                            start_time = g.gl.UserLongContract[k].contract_time;
                                            end_year = 1;
                                        }
                                        // 운송 중인 장기계약은 운송 시작일로부터 현재 회차의 연도가 지나면 만료로 한다.
                                        else
                                        {
                                            start_time = g.gl.UserLongContract[k].start_time;
                                            end_year = g.gl.UserLongContract[k].current_period;
                                        }

                                        // Example: a contract in its 2nd period ends at start_time
                                        // plus 2 years; only contracts not yet past that end are
                                        // candidates.
                                        int end_time = DateFunc.addYearToDate(start_time, end_year);

                                        if (g.gl.CurrentTime < end_time)
                                        {
                                            // Nearest end wins; on a tie the earlier contract in
                                            // the list is kept because the comparison is strict.
                                            int end_day = (int)DateFunc.getDayInterval(g.gl.CurrentTime, end_time);
                                            if (end_day < min_valid_day)
                                            {
                                                min_valid_day = end_day;
                                                found_idx = k;
                                            }
                                        }
                                    }
                                }
                            }

                            // 만료일이 가장 가까운 장기계약의 화물을 적재한다.
                            if (found_idx >= 0)
                            {
                                // 대기 상태이던 장기 계약이면 운송 시작일을 지정하고 첫 회차를 시작한다.
                                if (g.gl.UserLongContract[found_idx].status == 0)
                                {
                                    g.gl.UserLongContract[found_idx].status = 1;
                                    g.gl.UserLongContract[found_idx].current_period = 1;
                                    // Dropping the unit digits puts the start on the day boundary.
                                    g.gl.UserLongContract[found_idx].start_time = g.gl.CurrentTime - g.gl.CurrentTime % 100; // 초단위는 무시

                                    // The year-start window also stops time.
                                    LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type.YEAR_START, found_idx);
                                }

                                // 남은 화물이 배의 잔여 적재량 이하이면 전부, 이상이면 잔여 적재량만큼 처리
                                int rest_weight = g.gl.UserLongContract[found_idx].weight_year - g.gl.UserLongContract[found_idx].shipment_weight;
                                int loadable_weight;

                                // Loads what fits. Example: 700 left on the contract with 500 free
                                // on the ship loads 500; 300 left loads 300.
                                if (rest_weight > g.gl.UserShip[i].dwt - g.gl.UserShip[i].loads)
                                    loadable_weight = g.gl.UserShip[i].dwt - g.gl.UserShip[i].loads;
                                else
                                    loadable_weight = rest_weight;

                                g.gl.UserShip[i].contract_id[j] = g.gl.UserLongContract[found_idx].idx;
                                g.gl.UserShip[i].contract_item[j] = g.gl.UserLongContract[found_idx].item;
                                g.gl.UserShip[i].contract_weight[j] = loadable_weight;
                                // Fare is the yearly fare pro rata by weight. Example: fare_year
                                // 1200 over weight_year 600 with 150 loaded gives 1200 / 600 * 150
                                // = 300.
                                g.gl.UserShip[i].contract_fare[j] = (int)((float)g.gl.UserLongContract[found_idx].fare_year / (float)g.gl.UserLongContract[found_idx].weight_year * loadable_weight);
                                g.gl.UserShip[i].loads = g.gl.UserShip[i].loads + loadable_weight;
                                g.gl.UserShip[i].contract_num++;
                                g.gl.UserShip[i].regular_fare = g.gl.UserShip[i].regular_fare + g.gl.UserShip[i].contract_fare[j];

                                // 장기계약의 운송화물량 갱신
                                g.gl.UserLongContract[found_idx].shipment_weight += loadable_weight;
                            }
                            // 해당되는 장기계약 건이 없으면 중지함
                            else
                            {
                                // No eligible contract left, so the later slots stay empty.
                                break;
                            }

                            // 적재량 또는 계약건수가 한계에 도달하면 중지함.
                            if (g.gl.UserShip[i].loads >= g.gl.UserShip[i].dwt || g.gl.UserShip[i].contract_num >= Global.MaxLongContractNumInShip)
                            {
                                // Stops when the hull is full or all long-contract slots are used.
                                break;
                            }
                        }

                        ///////////////////////////////////////////////
                        //// 적재할 화물이 없는 경우에는 이후 구간에 운송할 장기계약이 있는지 확인한다.
                        ///////////////////////////////////////////////
                        if (at_route_port == true && g.gl.UserShip[i].contract_num <= 0)
                        {
                            // With nothing to load here, the ship still sails if a contract waits
                            // on the next leg, or on three-port routes on the leg from
                            // arrivToPortNum back to this port; otherwise it stays docked, and
                            // since the flags are cleared at the end, the search repeats only when
                            // navigate_ready or is_long_contract_updated is set again.
                            for (int j = 0; j < g.gl.UserLongContractNum; j++)
                            {
                                int rest_weight = g.gl.UserLongContract[j].weight_year - g.gl.UserLongContract[j].shipment_weight;
                                bool can_carry = true;
                                
                                if (Function.IsBlockingRadiationItem(g.gl.UserLongContract[j].item) && g.gl.UserShip[i].IsBlockingRadiationUpgraded() == false)
                                {
                                    can_carry = false;
                                }

                                if (Function.IsRefrigerationItem(g.gl.UserLongContract[j].item) && g.gl.UserShip[i].IsRefrigerationUpgraded() == false)
                                {
                                    can_carry = false;
                                }

                                if (g.gl.UserLongContract[j].status <= 1
                                    && Function.IsValidShipment(g.gl.UserShip[i].model, g.gl.UserLongContract[j].item) 
                                    && rest_weight > 0 && can_carry == true)
                                {
                                    // 도착지 --> 그 다음 기항지 구간의 장기계약
                                    if (g.gl.UserLongContract[j].port_from == deptToPortNum && g.gl.UserLongContract[j].port_to == arrivToPortNum)
                                    {
                                        found = true;
                                        break;
                                    }

                                    // 그 다음 기항지 --> 출항지 구간의 장기계약
                                    if (g.gl.UserShip[i].port[4] >= 0)
                                    {
                                        if (g.gl.UserLongContract[j].port_from == arrivToPortNum && g.gl.UserLongContract[j].port_to == deptFromPortNum)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // 운송할 장기계약이 없는 경우에는 연료 구매 및 출항 단계로 들어가지 않도록 처리
                        if (at_route_port == false || g.gl.UserShip[i].contract_num > 0 || found == true)
                        {
                            ////////////////////////////////////////
                            //// 출항지 항구에서 연료를 가득 채운다.
                            ////////////////////////////////////////
                            long amount_of_fuel = g.gl.ShipInfo[g.gl.UserShip[i].model].int_fuel_tank - g.gl.UserShip[i].int_fuel_level;
                            int fuel_cost;
                            // A fuel tank owned at the departure port gives 10% off; the price is
                            // fuel_price[0], the latest monthly price, per 100000 fuel units.
                            if (g.gl.UserPort[deptFromPortNum].fuel_tank > 0)
                            {
                                fuel_cost = Mathf.RoundToInt(amount_of_fuel / 100000f * g.gl.PortInfo[deptFromPortNum].fuel_price[0] * 0.9f);
                            }
                            else
                            {
                                fuel_cost = Mathf.RoundToInt(amount_of_fuel / 100000f * g.gl.PortInfo[deptFromPortNum].fuel_price[0]);
                            }

                            // 평균 유류 단가 = (잔류 연료 * 평균 연료 단가 + 신규 추가 연료 비용) / 총량
                            g.gl.UserShip[i].avg_fuel_cost = (g.gl.UserShip[i].int_fuel_level * g.gl.UserShip[i].avg_fuel_cost + fuel_cost * Global.ChangeUnit) / g.gl.ShipInfo[g.gl.UserShip[i].model].int_fuel_tank;

                            // The tank is filled to capacity and the fill saved as the departure
                            // level, which ProcessRegularOperation uses at arrival to price the
                            // fuel burned.
                            g.gl.UserShip[i].int_fuel_level = g.gl.ShipInfo[g.gl.UserShip[i].model].int_fuel_tank;
                            g.gl.UserShip[i].int_depart_fuel_level = g.gl.UserShip[i].int_fuel_level;

                            ////////////////////////////////////////
                            //// 정박해 있던 시간만큼 정박료를 부과한다.
                            ////////////////////////////////////////
                            float stop_time = 0.0f;
                            // Docking is charged per day spent in port since the last arrival;
                            // arrival_time 0 or a later time charges nothing.
                            if (g.gl.UserShip[i].arrival_time > 0 && g.gl.UserShip[i].arrival_time < g.gl.CurrentTime)
                            {
                                stop_time = DateFunc.getDayInterval(g.gl.UserShip[i].arrival_time, g.gl.CurrentTime);
                            }

                            int stop_pay = (int)(stop_time * g.gl.ShipInfo[g.gl.UserShip[i].model].docking_fee);

                            ////////////////////////////////////////
                            //// port[0] : 출발지항구, port[1] : 도착지항구 
                            ////////////////////////////////////////
                            g.gl.UserShip[i].port[0] = deptFromPortNum;
                            g.gl.UserShip[i].port[1] = deptToPortNum;

                            // Fuel and docking leave cash and company value immediately and are
                            // not added to the ship's profit record.
                            g.gl.User.company_cash -= fuel_cost + stop_pay;
                            g.gl.User.company_value -= fuel_cost + stop_pay;

                            ////////////////////////////////////////
                            //// 출항, 도착 시간 계산
                            ////////////////////////////////////////
                            g.gl.UserShip[i].status = 1;
                            g.gl.UserShip[i].depart_time = g.gl.CurrentTime;
                            // Departure lifetime and maintenance are kept for the arrival cost and
                            // for the wear penalty in UpdateShipLifetimeAndMaintenance.
                            g.gl.UserShip[i].int_depart_lifetime = g.gl.UserShip[i].int_lifetime;
                            g.gl.UserShip[i].int_depart_maintenance = g.gl.UserShip[i].int_maintenance;

                            // 도착예정시간 = 항해거리 * 10000 / (속력 * 속도단계 * 24) 
                            int arrival_sec = ((int)g.gl.RouteDistance[deptFromPortNum, deptToPortNum] * 10000) / (g.gl.UserShip[i].regular_speed * g.gl.ShipSpeedLevel_Int[g.gl.UserShip[i].speed] * 24);

                            // arrival_sec is added to the packed clock through DateFunc, so day
                            // and month carry over.
                            g.gl.UserShip[i].arrival_time = DateFunc.addSecToDate(g.gl.CurrentTime, arrival_sec);

                            ////////////////////////////////////////
                            //// 항해 중 발생할 이벤트를 생성한다.
                            ////////////////////////////////////////
                            bool is_event_created = g.game_mgr.MakeShipEvent(i, deptFromPortNum, deptToPortNum, (float)arrival_sec * 0.01f);

                            // 이벤트가 생성된 배의 정보를 서버로 전송한다.
                            if (is_event_created == true)
                            {
                                // The event lives only in the tmp_event_* fields until the
                                // MAKE_EVENT reply copies them into the live event fields, so
                                // CheckShipEvent ignores it until the server accepts.
                                string postData = String.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}` {7}` {8}"
                                                                , Global.GetRequestID()
                                                                , g.gl.UserShip[i].idx, g.gl.UserShip[i].tmp_event_type
                                                                , g.gl.UserShip[i].tmp_event_time, g.gl.UserShip[i].tmp_event_period
                                                                , g.gl.UserShip[i].tmp_event_arg0, g.gl.CurrentTime
                                                                , g.gl.UserID, g.gl.Passwd);
                                RequestToServer("ship/make_event.php", postData, true, (int)REQUEST.MAKE_EVENT);
                            }

                            if (g.gm_mgr != null)
                            {
                                g.gm_mgr.SetShipNavigation(i);

                                // If the player had this ship selected in the departure port's
                                // info panel, selection moves to the sailing ship and the port
                                // selection is cleared.
                                if (g.game_main_vc != null && g.game_main_vc.IsPortSimpleInfoActive() == true)
                                {
                                    if (g.gl.SelectedPortIdx == deptFromPortNum && g.gl.SelectedShipIdx == i)
                                    {
                                        g.gm_mgr.ShowShipSelectionUI(true, i);
                                        g.gl.SelectedPortIdx = -1;
                                    }
                                }
                            }

                            if (g.gl.UserShip[i].contract_num > 0)
                            {
                                 if (g.long_term_contract_list_vc != null) g.long_term_contract_list_vc.UpdateScrollView();
                                 if (g.long_term_contract_detail_vc != null) g.long_term_contract_detail_vc.updateView();
                            }
                        }

                        // Set whether or not the ship left, so the tick ends with one UI refresh.
                        ship_status_change = true;
                    }
                }
            }
            // Both flags are cleared for every ship, auto-routed or not, at the end of each pass,
            // so a flag set by ProcessRegularOperation lasts exactly until the next tick's pass.
            g.gl.UserShip[i].maintain_ready = false;
            g.gl.UserShip[i].navigate_ready = false;
        }

        // A contract change triggers only one retry pass.
        is_long_contract_updated = false;
    }

    // 자유운항: 항구에 정박한 배가 선택한 단기계약 화물을 싣고 목적지로 출항한다.
    public void NavigateShip(int i, int deptToPortNum)
    {
        // Manual departure of docked ship i to deptToPortNum: loads fitting short contracts from
        // g.gl.SelectedContractList, fills the tank, charges fuel and docking, sets status 1 and
        // the arrival time, prepares a voyage event and reports all of it in one NAVIGATE_START
        // request. Local state changes before the reply; the reply only sends the event and
        // refreshes the port.
        int deptFromPortNum = g.gl.UserShip[i].port[1];

        // 목적지로 가는 단기계약 화물 중 실을 수 있는 것을 배의 적재량과 슬롯수 안에서 적재한다.
        g.gl.UserShip[i].loads = 0;
        g.gl.UserShip[i].contract_num = 0;
        string contract_ids = string.Empty;
        // Stops after MaxShortContractNumInShip filled slots; contracts bound elsewhere, over the
        // remaining capacity, not allowed for this model or lacking an upgrade are skipped rather
        // than ending the loop. Example: dwt 1000 with picks of 600, 500 and 300 loads 600 and
        // 300.
        for (int j = 0; j < g.gl.SelectedContractListNum && g.gl.UserShip[i].contract_num < Global.MaxShortContractNumInShip; j++)
        {
            Global.contract_list contract = g.gl.SelectedContractList[j];
            if (contract.port_to != deptToPortNum || g.gl.UserShip[i].loads + contract.weight > g.gl.UserShip[i].dwt
                || Function.IsValidShipment(g.gl.UserShip[i].model, contract.item) == false
                || Function.IsBlockingRadiationItem(contract.item) && g.gl.UserShip[i].IsBlockingRadiationUpgraded() == false
                || Function.IsRefrigerationItem(contract.item) && g.gl.UserShip[i].IsRefrigerationUpgraded() == false)
                continue;

            int k = g.gl.UserShip[i].contract_num++;
            g.gl.UserShip[i].contract_id[k] = contract.idx;
            g.gl.UserShip[i].contract_item[k] = contract.item;
            g.gl.UserShip[i].contract_weight[k] = contract.weight;
            g.gl.UserShip[i].contract_fare[k] = contract.fare;
            g.gl.UserShip[i].contract_port_from[k] = deptFromPortNum;
            g.gl.UserShip[i].contract_port_to[k] = deptToPortNum;
            // The deadline, given as a day count, becomes a packed date counted from now.
            g.gl.UserShip[i].contract_deadline[k] = DateFunc.getDateSince(g.gl.CurrentTime, contract.deadline);
            g.gl.UserShip[i].contract_earn_trust[k] = contract.earn_trust;
            g.gl.UserShip[i].contract_earn_exp[k] = contract.earn_exp;
            g.gl.UserShip[i].loads += contract.weight;
            // Each loaded id gets its own leading separator, so the list can be appended right
            // after contract_num in the request.
            contract_ids += "` " + contract.idx;
        }
        // The selection is consumed whether or not each contract fit.
        g.gl.SelectedContractListNum = 0;

        // 출항지 항구에서 연료를 가득 채운다.
        long amount_of_fuel = g.gl.ShipInfo[g.gl.UserShip[i].model].int_fuel_tank - g.gl.UserShip[i].int_fuel_level;
        int fuel_cost;
        if (g.gl.UserPort[deptFromPortNum].fuel_tank > 0)
            fuel_cost = Mathf.RoundToInt(amount_of_fuel / 100000f * g.gl.PortInfo[deptFromPortNum].fuel_price[0] * 0.9f);
        else
            fuel_cost = Mathf.RoundToInt(amount_of_fuel / 100000f * g.gl.PortInfo[deptFromPortNum].fuel_price[0]);

        g.gl.UserShip[i].avg_fuel_cost = (g.gl.UserShip[i].int_fuel_level * g.gl.UserShip[i].avg_fuel_cost + fuel_cost * Global.ChangeUnit) / g.gl.ShipInfo[g.gl.UserShip[i].model].int_fuel_tank;
        g.gl.UserShip[i].int_fuel_level = g.gl.ShipInfo[g.gl.UserShip[i].model].int_fuel_tank;
        g.gl.UserShip[i].int_depart_fuel_level = g.gl.UserShip[i].int_fuel_level;

        // 정박해 있던 시간만큼 정박료를 부과한다.
        float stop_time = 0.0f;
        if (g.gl.UserShip[i].arrival_time > 0 && g.gl.UserShip[i].arrival_time < g.gl.CurrentTime)
            stop_time = DateFunc.getDayInterval(g.gl.UserShip[i].arrival_time, g.gl.CurrentTime);

        int stop_pay = (int)(stop_time * g.gl.ShipInfo[g.gl.UserShip[i].model].docking_fee);

        g.gl.UserShip[i].port[0] = deptFromPortNum;
        g.gl.UserShip[i].port[1] = deptToPortNum;

        g.gl.User.company_cash -= fuel_cost + stop_pay;
        g.gl.User.company_value -= fuel_cost + stop_pay;

        // 출항, 도착 시간 계산
        g.gl.UserShip[i].status = 1;
        g.gl.UserShip[i].depart_time = g.gl.CurrentTime;
        g.gl.UserShip[i].int_depart_lifetime = g.gl.UserShip[i].int_lifetime;
        g.gl.UserShip[i].int_depart_maintenance = g.gl.UserShip[i].int_maintenance;

        int arrival_sec = ((int)g.gl.RouteDistance[deptFromPortNum, deptToPortNum] * 10000) / (g.gl.UserShip[i].regular_speed * g.gl.ShipSpeedLevel_Int[g.gl.UserShip[i].speed] * 24);
        g.gl.UserShip[i].arrival_time = DateFunc.addSecToDate(g.gl.CurrentTime, arrival_sec);

        // 항해 중 발생할 이벤트는 출항이 서버에 반영된 뒤에 전송한다.
        g.game_mgr.MakeShipEvent(i, deptFromPortNum, deptToPortNum, (float)arrival_sec * 0.01f);

        // The server receives contract_num followed by that many ids, then the time and
        // credentials.
        string postData = String.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}{7}` {8}` {9}` {10}", Global.GetRequestID(), g.gl.UserShip[i].idx, deptToPortNum,
                                                        g.gl.UserShip[i].arrival_time, fuel_cost, stop_pay, g.gl.UserShip[i].contract_num, contract_ids,
                                                        g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("ship/navigate_start.php", postData, true, (int)REQUEST.NAVIGATE_START);

        g.money_vc.UpdateValue();
    }


    // 자유운항: 항구에 정박한 배의 정비를 시작한다. 정비량과 비용은 자동배선의 정비와 같다.
    public void MaintainShip(int i)
    {
        // Uses the same target, cost and duration rules as ProcessRegularOperationDelay and
        // returns without effect when maintenance already meets the target. Status becomes 2 at
        // once, and CheckShipMaintainDone later asks the server to finish when the end time
        // passes.
        int target_maintenance;

        if (g.gl.UserShip[i].int_lifetime >= 8000000)
            target_maintenance = 10000000;
        else
            target_maintenance = 10000000 - (8000000 - g.gl.UserShip[i].int_lifetime) / 4;

        if (g.gl.UserShip[i].int_maintenance >= target_maintenance)
            return;

        g.gl.UserShip[i].status = 2;
        int cost;
        if (g.gl.UserPort[g.gl.UserShip[i].port[1]].workshop > 0)
            cost = (int)(g.gl.ShipInfo[g.gl.UserShip[i].model].price * ((target_maintenance - g.gl.UserShip[i].int_maintenance) / 100000f) * 0.0002f * 0.5f);
        else
            cost = (int)(g.gl.ShipInfo[g.gl.UserShip[i].model].price * ((target_maintenance - g.gl.UserShip[i].int_maintenance) / 100000f) * 0.0002f);

        int sec = (((target_maintenance - g.gl.UserShip[i].int_maintenance) * 30) / Global.ChangeUnit);

        g.gl.UserShip[i].int_depart_maintenance = g.gl.UserShip[i].int_maintenance;
        g.gl.UserShip[i].depart_time = g.gl.CurrentTime;
        g.gl.UserShip[i].maintenance_end_time = DateFunc.addSecToDate(g.gl.CurrentTime, sec);

        g.gl.UserShip[i].profit[0] -= cost;
        g.gl.User.company_cash -= cost;
        g.gl.User.company_value -= cost;

        // Target, end time and cost are sent so the server records the same figures computed here.
        string postData = String.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}` {7}", Global.GetRequestID(), g.gl.UserShip[i].idx, target_maintenance,
                                                        g.gl.UserShip[i].maintenance_end_time, cost, g.gl.CurrentTime, g.gl.UserID, g.gl.Passwd);
        RequestToServer("ship/maintain_start.php", postData, true, (int)REQUEST.MAINTAIN_START);

        g.money_vc.UpdateValue();
    }

    // 장기계약의 만료, 위약금, 경고를 처리한다.
    void ProcessLongContract()
    {
        // Runs once per game day for contracts waiting or in progress (status 0 or 1). At the end
        // of a period a contract either pays a penalty and closes (status 3) when its yearly
        // weight was not delivered, opens its next period, or completes (status 2); before the end
        // it warns on fixed days when progress lags.
        bool before_new_alarm = g.gl.IsNewAlarm;

        bool profitUpdated = false;

        for(int i = 0; i < g.gl.UserLongContractNum; i++)
        {
            if (g.gl.UserLongContract[i].status <= 1)
            {
                int start_time, end_year;

                // A waiting contract expires one year after signing; a running one at start_time
                // plus current_period years.
                if (g.gl.UserLongContract[i].status == 0)
                {
                    start_time = g.gl.UserLongContract[i].contract_time;
                    end_year = 1;
                }
                else
                {
                    start_time = g.gl.UserLongContract[i].start_time;
                    end_year = g.gl.UserLongContract[i].current_period;
                }

                int end_time = DateFunc.addYearToDate(start_time, end_year);

                // 만료일이 된 경우
                if (g.gl.CurrentTime >= end_time)
                {
                    // The shortfall uses delivered weight (complete_weight), not weight loaded
                    // onto ships.
                    int rest_weight = g.gl.UserLongContract[i].weight_year - g.gl.UserLongContract[i].complete_weight;

                    // 연간 운송량을 채우지 못한 경우에는 위약금을 부과함
                    if (rest_weight > 0)
                    {
                        int penalty_cost = 0;

                        // A contract never started costs 30% of the yearly fare; a started one
                        // costs twice the fare share of the shortfall. Example: fare_year 1000,
                        // weight_year 500 and 100 short gives 1000 * 2 * 100 / 500 = 400.
                        if (g.gl.UserLongContract[i].status == 0)
                        {
                            penalty_cost = (int)(g.gl.UserLongContract[i].fare_year * 0.3f);
                        }
                        else
                        {
                            penalty_cost = (int)(g.gl.UserLongContract[i].fare_year * 2f * rest_weight / g.gl.UserLongContract[i].weight_year);
                        }

                        g.gl.User.company_cash -= penalty_cost;
                        g.gl.User.company_value -= penalty_cost;

                        if (g.gl.UserLongContract[i].status == 0)
                        {
                            g.game_mgr.AddNewAlarm(0, 2, g.gl.CurrentTime, g.gl.UserLongContract[i].idx, 0, 0);

                            LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type.NOT_STARTED, i);
                        }
                        else
                        {
                            g.game_mgr.AddNewAlarm(0, 4, g.gl.CurrentTime, g.gl.UserLongContract[i].idx, 0, 0);

                            LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type.NOT_ENOUGH_SHIPMENT, i);
                        }

                        g.gl.UserLongContract[i].status = 3; // 위약금을 차감한 상태로 종료

                        // 입찰가능한 장기계약건수가 변경됨.
                        if (g.game_main_vc != null)
                            g.game_main_vc.UpdateBiddingAndLongContractNum();

                        // 일정 기간 동안 입찰 불가 처리함. 기존 입찰 불가 기간이 남아 있으면 그 기간에 추가함.
                        if (g.gl.User.bid_block_time < g.gl.CurrentTime)
                        {
                            // Bidding is blocked for 6 months from now, or 6 more months are added
                            // to a block still running.
                            g.gl.User.bid_block_time = DateFunc.addMonthToDate(g.gl.CurrentTime, 6);
                        }
                        else
                        {
                            g.gl.User.bid_block_time = DateFunc.addMonthToDate(g.gl.User.bid_block_time, 6);
                        }

                        profitUpdated = true;
                    }
                    else
                    {
                        // Full delivery either opens the next period with both weight counters
                        // reset and is_long_contract_updated set, so docked auto-routed ships look
                        // for this cargo, or completes the contract after its last period.
                        if(g.gl.UserLongContract[i].current_period < g.gl.UserLongContract[i].period)
                        {
                            g.gl.UserLongContract[i].current_period++;
                            g.gl.UserLongContract[i].shipment_weight = 0;
                            g.gl.UserLongContract[i].complete_weight = 0;
                            LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type.YEAR_START, i);
                             
                            is_long_contract_updated = true;
                        }
                        else
                        {
                            // 장기계약이 성공적으로 완료됨.
                            g.gl.UserLongContract[i].status = 2;
                        }
                    }
                }
                else
                {
                    if (g.gl.UserLongContract[i].status == 0)
                    {
                        // 계약 후 9개월이 지나도록 운송이 시작되지 않으면 경고함.
                        int warningDay = DateFunc.addMonthToDate(g.gl.UserLongContract[i].contract_time, 9);

                        // Equality means the warning shows only on the day tick that equals 9
                        // months after signing.
                        if (g.gl.CurrentTime == warningDay)
                        {
                            g.game_mgr.AddNewAlarm(0, 1, g.gl.CurrentTime, g.gl.UserLongContract[i].idx, 0, 0);
                            LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type.NOT_STARTED_WARNING, i);
                        }
                    }
                    else if(g.gl.UserLongContract[i].status == 1)
                    {
                        // Start of the current period; period 1 starts at start_time itself.
                        int period_start_time = DateFunc.addYearToDate(g.gl.UserLongContract[i].start_time, g.gl.UserLongContract[i].current_period-1);

                        // Warnings fall on day 183 and day 292 of the period: the first if under
                        // 50% is delivered and under 60% loaded, the second if under 80% is
                        // delivered and under 90% loaded.
                        int warningDay1 = DateFunc.getDateSince(period_start_time, 183);
                        int warningDay2 = DateFunc.getDateSince(period_start_time, 292);

                        if (g.gl.CurrentTime == warningDay1 || g.gl.CurrentTime == warningDay2)
                        {
                            // 운송 이행률이 부족한 경우에 경고창을 띄운다.
                            float complete_rate = (float)g.gl.UserLongContract[i].complete_weight / (float)g.gl.UserLongContract[i].weight_year;
                            float shipment_rate = (float)g.gl.UserLongContract[i].shipment_weight / (float)g.gl.UserLongContract[i].weight_year;

                            if ((g.gl.CurrentTime == warningDay1 && complete_rate < 0.5f && shipment_rate < 0.6f)
                                || (g.gl.CurrentTime == warningDay2 && complete_rate < 0.8f && shipment_rate < 0.9f))
                            {
                                g.game_mgr.AddNewAlarm(0, 3, g.gl.CurrentTime, g.gl.UserLongContract[i].idx, 0, 0);
                                LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type.NOT_ENOUGH_SHIPMENT_WARNING, i);
                            }
                        }
                    }
                }
            }
        }

        if (profitUpdated == true)
        {
            // Redraws money only when a penalty was charged.
            g.money_vc.UpdateValue();
        }

        if (before_new_alarm == false && g.gl.IsNewAlarm == true)
            g.gl.PlayEffect(SFX.NEW_ALARM);
    }


    /// <summary>
    /// Moves other users' ships on the map without server calls: on arrival a ship (status 1)
    /// enters maintenance (status 2) for maintenance_sec, and when that ends it sails to the other
    /// end of its route between port[2] and port[3]; a ship anywhere else heads to port[2].
    /// </summary>
    void ProcessSpaceUserShip()
    {
        for(int i = 0; i < g.gl.SpaceUserShipNum; i++)
        {
            if(g.gl.SpaceUserShip[i].status == 1 && g.gl.SpaceUserShip[i].arrival_time <= g.gl.CurrentTime)
            {
                g.gl.SpaceUserShip[i].status = 2;
                g.gl.SpaceUserShip[i].maintenance_end_time = DateFunc.addSecToDate(g.gl.CurrentTime, g.gl.SpaceUserShip[i].maintenance_sec);
            }
            else if(g.gl.SpaceUserShip[i].status == 2 && g.gl.SpaceUserShip[i].maintenance_end_time <= g.gl.CurrentTime)
            {
                g.gl.SpaceUserShip[i].status = 1;

                int nDepart = g.gl.SpaceUserShip[i].port[1];
                int nArrival;

                if(nDepart == g.gl.SpaceUserShip[i].port[2])
                {
                    nArrival = g.gl.SpaceUserShip[i].port[3];
                }
                else if(nDepart == g.gl.SpaceUserShip[i].port[3])
                {
                    nArrival = g.gl.SpaceUserShip[i].port[2];
                }
                else
                {
                    nArrival = g.gl.SpaceUserShip[i].port[2];
                }

                g.gl.SpaceUserShip[i].port[0] = nDepart;
                g.gl.SpaceUserShip[i].port[1] = nArrival;

                // 도착예정시간 = 항해거리 / (속력 * 속도단계 * 24) 
                float fTime = g.gl.RouteDistance[nDepart, nArrival] / (g.gl.SpaceUserShip[i].regular_speed * g.gl.ShipSpeedLevel[g.gl.SpaceUserShip[i].speed] * 24f);
                // fTime is scaled by 100, the number of units in a game day, and rounded. Example:
                // 2.346 gives 235 units.
                int nArrivalSec = Mathf.RoundToInt(fTime * 100);

                g.gl.SpaceUserShip[i].arrival_time = DateFunc.addSecToDate(g.gl.CurrentTime, nArrivalSec);

                if (g.gm_mgr != null)
                    g.gm_mgr.SetSpaceUserShipNavigation(i);
            }
        }
    }


    void ShowShipAction(int ship_idx, ShipActionListUnit.ShipActionType type)
    {
        // Every action entry plays the action sound, even when the list view is not loaded.
        g.gl.PlayEffect(SFX.ACTION_LIST);

        if (g.ship_action_list_vc != null)
            g.ship_action_list_vc.AddShipAction(ship_idx, type);
    }


    /// <summary>
    /// Opens a long-term contract alarm window from the Resources prefab, registers it as a subview
    /// with game_mgr and stops time without saving. idx is a contract index for contract alarms but
    /// a ship index for SHIP_LIFETIME_OVER.
    /// </summary>
    void LoadLongTermContractAlarmVC(LongTermContractAlarmVC.Type type, int idx)
    {
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        GameObject prefab = Resources.Load<GameObject>("Subview/Port/LongTermContractAlarmVC");
        GameObject obj = Instantiate(prefab);
        LongTermContractAlarmVC longTermContractAlarmVc = obj.GetComponent<LongTermContractAlarmVC>();

        longTermContractAlarmVc.UpdateView(type, idx);
        g.game_mgr.AddSubviewId(obj.GetInstanceID());

        StopTimer(0);
    }


    // 발생된 해적, 폭풍, 지연 이벤트를 보여주는 뷰컨트롤러를 띄운다.
    void LoadEventVC(int event_type, int ship_ary_idx)
    {
        // Opens the event window the same way but does not stop time; callers stop it where
        // needed.
        g.gl.PlayEffect(SFX.OPEN_WINDOW);

        GameObject prefab = Resources.Load<GameObject>("Subview/Misc/EventVC");
        GameObject obj = Instantiate(prefab);
        EventVC eventvc = obj.GetComponent<EventVC>();

        eventvc.showEvent(event_type, ship_ary_idx);
        g.game_mgr.AddSubviewId(obj.GetInstanceID());
    }


    public void SetIsLongContractUpdated()
    {
        // Makes the next ProcessRegularOperationDelay pass retry departures of all docked
        // auto-routed ships.
        is_long_contract_updated = true;
    }


    public void CheckNewLicense()
    {
        // Sets g.gl.IsNewLicense when the requirement in LicenseValue for the user's current
        // license level is met, experience for every level but 1, which uses trust; or when
        // trust_reward % 10 is 0, trust reaches LicenseValue[5] and the account is paid or
        // in_app_sum is at least 3.
        g.gl.IsNewLicense = false;

        // Only j equal to the user's license is tested, so a license value outside 0 to 4 never
        // matches.
        for (int j = 0; j < 5; j++)
        {
            if (j == g.gl.User.license)
            {
                if (j != 1 && g.gl.User.experience >= g.gl.LicenseValue[j]
                    || j == 1 && g.gl.User.trust >= g.gl.LicenseValue[j])
                {
                    g.gl.IsNewLicense = true;
                    break;
                }
            }
        }

        int trust_reward = g.gl.User.trust_reward % 10;
        if (trust_reward == 0 && g.gl.User.trust >= g.gl.LicenseValue[5])
        {
            if (g.gl.User.paid_account == 1 || g.gl.User.in_app_sum >= 3)
            {
                g.gl.IsNewLicense = true;
            }
        }

        if (g.game_main_vc != null)
            g.game_main_vc.UpdateNewMark();
    }


    public void OnPlayPause()
    {
        // Ignored during the tutorial. Pausing goes through SetGameSpeed(0) and playing resumes at
        // saved_game_speed, at least 1; if the clock still cannot run, a message explains why
        // based on the screen and the channel state.
        if (g.gl.TutorialOn == true)
            return;

        int prev_speed = GetGameSpeed();
        bool new_speed_playing = (game_speed > 0);
        new_speed_playing = !new_speed_playing;

        if (new_speed_playing == true)
        {
            int speed = Mathf.Max(1, saved_game_speed);
            SetGameSpeed(speed);
        }
        else
        {
            SetGameSpeed(0);
        }
        UpdateView();

        if (game_speed != prev_speed)
        {
            if (new_speed_playing == true)
            {
                g.gl.PlayEffect(SFX.TIME_START);
            }
            else
            {
                g.gl.PlayEffect(SFX.TIME_STOP);
            }
        }

        // Both speeds 0 means the start was refused; on GameMain only the channel limit refuses a
        // start, so the limit messages are shown, and on Port or BuyShip a screen-specific
        // message.
        if (prev_speed == 0 && game_speed == 0)
        {
            string cur_scene_name = SceneManager.GetActiveScene().name;

            if (cur_scene_name.Equals("GameMain") && g.gl.CurrentTime >= g.gl.ChannelProceedTime)
            {
                if (g.gl.PlayMode == 0)
                {
                    if (g.gl.CurrentTime >= g.gl.PlayEndTime)
                        ShowMessageBox((int)SHOW_MB_TYPE.OK, 46);
                    else
                        ShowMessageBox((int)SHOW_MB_TYPE.OK, 41);
                }
                else if (g.gl.CurrentTime < g.gl.PlayEndTime)
                {
                    ShowMessageBox((int)SHOW_MB_TYPE.OK, 47);
                }
            }
            else if (cur_scene_name.Equals("Port"))
            {
                ShowMessageBox((int)SHOW_MB_TYPE.OK, 42);
            }
            else if (cur_scene_name.Equals("BuyShip"))
            {
                ShowMessageBox((int)SHOW_MB_TYPE.OK, 43);
            }
        }
    }


    public void OnChangeGameSpeed(int plus)
    {
        // 튜토리얼 진행중에는 지정된 단계에서만 사용 가능
        if (g.gl.TutorialOn == true && g.gl.TutorialIdx != 58)
        {
            return;
        }
        
        // plus 1 raises the speed (0 to 1 if channel time remains, then 1 to 2 to 4); any other
        // value halves it but never below 1, so the minus button never pauses. Example: 4 goes to
        // 2, then 1, then stays 1.
        int speed = GetGameSpeed();
        int new_speed = speed;
        if (plus == 1)
        {
            if (new_speed == 0)
            {
                if (g.gl.CurrentTime < g.gl.ChannelProceedTime)
                {
                    new_speed = 1;
                }
            }
            else if (new_speed < Max_Speed)
            {
                new_speed <<= 1;
            }
        }
        else
        {
            if (new_speed > 1)
            {
                new_speed >>= 1;
            }
        }

        if (new_speed != speed)
        {
            SetGameSpeed(new_speed);
        }

        // Speed was 0 and is still 0 at the channel limit, so the raise was refused and the limit
        // message is shown.
        if (speed == 0 && game_speed == 0 && g.gl.CurrentTime >= g.gl.ChannelProceedTime)
        {
            if (g.gl.PlayMode == 0)
            {
                if (g.gl.CurrentTime >= g.gl.PlayEndTime)
                    ShowMessageBox((int)SHOW_MB_TYPE.OK, 46);
                else
                    ShowMessageBox((int)SHOW_MB_TYPE.OK, 41);
            }
            else if (g.gl.CurrentTime < g.gl.PlayEndTime)
            {
                ShowMessageBox((int)SHOW_MB_TYPE.OK, 47);
            }
        }

        // The click sound plays even when nothing changed.
        g.gl.PlayEffect(SFX.TIME_CONTROL);
    }


    protected override void ChangeViewByMessageClose(int message_index)
    {
        base.ChangeViewByMessageClose(message_index);
        // Closing message 2 relogs; closing message 45 asks the server to remove the user's data
        // from the channel, and that reply resets local data and logs out.
        if (message_index == 2)
        {
            g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.RELOGIN);
        }
        else if (message_index == 45)
        {
            string postData = String.Format("{0}` {1}` {2}", 1, g.gl.UserID, g.gl.Passwd);
            RequestToServer("change_user_info/remove_userinfo_in_channel_1.php", postData, true, (int)REQUEST.REMOVE_USERINFO_IN_CHANNEL);
        }
    }


    protected override void ResponseErrorFromServer(string error, int request_idx)
    {
        // Failures of the month-start and arrival requests show message 2, whose close relogs;
        // other failures use the base handling, and a failed play-time save cancels any pending
        // exit.
        if (request_idx == (int)(REQUEST.UPDATE_COMPANY_DATA) || request_idx == (int)(REQUEST.NAVIGATE_DONE))
        {
            ShowMessageBox((int)SHOW_MB_TYPE.OK, 2, null, true);
        }
        else
        {
            if (request_idx == (int)(REQUEST.UPDATE_PLAY_TIME))
                exit_type = (int)SIMULATION_EXIT_CASE.NONE;

            base.ResponseErrorFromServer(error);
        }
    }


    protected override void ResponseFromServer(string content, int request_idx)
    {
        // Replies are split on backtick-space; except for the play-time, maintenance-start and
        // channel-removal replies, success is signalled by the last token and the leading tokens
        // carry data.
        if (request_idx == (int)REQUEST.UPDATE_PLAY_TIME)
        {
            if (content.Equals("update_play_time_ok"))
            {
                server_play_time = g.gl.CurrentTime;

                if (exit_type == (int)SIMULATION_EXIT_CASE.EXIT_BUTTON)
                {
                    g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.EXIT_BUTTON);
                }
                else if (exit_type == (int)SIMULATION_EXIT_CASE.RELOGIN)
                {
                    g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.RELOGIN);
                }
                else if (exit_type == (int)SIMULATION_EXIT_CASE.APP_EXIT)
                {
                    Application.Quit();
                }
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }

            // Cleared after both success and failure, so a failed save never triggers a later
            // logout.
            exit_type = (int)SIMULATION_EXIT_CASE.NONE;
        }
        else if(request_idx == (int)REQUEST.UPDATE_COMPANY_DATA)
        {
            // Tokens are read in a fixed order as count advances, and the reply must keep it:
            // channel limit, month flag, cash, value, the monthly block when settled, a fuel price
            // for every port, server news, then company news.
            string[] tmp = Regex.Split(content, "` ");
            int news_cnt;
            int count = 0;

            if (tmp[tmp.Length - 1].Equals("update_company_data_ok"))
            {
                g.gl.ChannelProceedTime = int.Parse(tmp[count++]);
                // month_settled 1 means the server closed a month and the settlement block
                // follows.
                int month_settled = int.Parse(tmp[count++]);
                g.gl.User.company_cash = long.Parse(tmp[count++]);
                g.gl.User.company_value = long.Parse(tmp[count++]);

                // 정산시에 직전 회차 값을 이전 회차로 넘겨준다.
                if (month_settled == 1)
                {
                    // The new month's own figures ([0]) start from nothing, as on the server.
                    foreach (long[] line in new long[][] { g.gl.User.freight_income, g.gl.User.subsidiary_income, g.gl.User.port_income,
                        g.gl.User.operation_exp, g.gl.User.docking_exp, g.gl.User.sailing_exp, g.gl.User.fuel_exp, g.gl.User.maintenance_exp,
                        g.gl.User.depreciation_exp, g.gl.User.asset_sales_loss, g.gl.User.contract_penalty_exp, g.gl.User.sellship_income,
                        g.gl.User.sellasset_income, g.gl.User.buyship_exp, g.gl.User.buyasset_exp })
                        line[0] = 0;

                    // Index [1] is last month and [2] the month before; only these ten lines keep
                    // a second month, the other five just get the new [1].
                    g.gl.User.freight_income[2] = g.gl.User.freight_income[1];
                    g.gl.User.subsidiary_income[2] = g.gl.User.subsidiary_income[1];
                    g.gl.User.port_income[2] = g.gl.User.port_income[1];
                    g.gl.User.operation_exp[2] = g.gl.User.operation_exp[1];
                    g.gl.User.docking_exp[2] = g.gl.User.docking_exp[1];
                    g.gl.User.sailing_exp[2] = g.gl.User.sailing_exp[1];
                    g.gl.User.fuel_exp[2] = g.gl.User.fuel_exp[1];
                    g.gl.User.maintenance_exp[2] = g.gl.User.maintenance_exp[1];
                    g.gl.User.depreciation_exp[2] = g.gl.User.depreciation_exp[1];
                    g.gl.User.asset_sales_loss[2] = g.gl.User.asset_sales_loss[1];

                    // The fifteen monthly figures arrive in exactly this order.
                    g.gl.User.freight_income[1] = long.Parse(tmp[count++]);
                    g.gl.User.subsidiary_income[1] = long.Parse(tmp[count++]);
                    g.gl.User.port_income[1] = long.Parse(tmp[count++]);
                    g.gl.User.operation_exp[1] = long.Parse(tmp[count++]);
                    g.gl.User.docking_exp[1] = long.Parse(tmp[count++]);
                    g.gl.User.sailing_exp[1] = long.Parse(tmp[count++]);
                    g.gl.User.fuel_exp[1] = long.Parse(tmp[count++]);
                    g.gl.User.maintenance_exp[1] = long.Parse(tmp[count++]);
                    g.gl.User.depreciation_exp[1] = long.Parse(tmp[count++]);
                    g.gl.User.asset_sales_loss[1] = long.Parse(tmp[count++]);
                    g.gl.User.contract_penalty_exp[1] = long.Parse(tmp[count++]);
                    g.gl.User.sellship_income[1] = long.Parse(tmp[count++]);
                    g.gl.User.sellasset_income[1] = long.Parse(tmp[count++]);
                    g.gl.User.buyship_exp[1] = long.Parse(tmp[count++]);
                    g.gl.User.buyasset_exp[1] = long.Parse(tmp[count++]);

                    // 최근 기록을 유지함
                    for(int i = 39; i > 0; i--)
                    {
                        // Moves slots 1 to 39 up to 2 to 40, dropping the old 40 and freeing [1]
                        // for the new figure; [0] is not touched.
                        g.gl.User.value_history[i+1] = g.gl.User.value_history[i];
                        g.gl.User.volume_history[i+1] = g.gl.User.volume_history[i];
                    }

                    g.gl.User.value_history[1] = long.Parse(tmp[count++]);
                    g.gl.User.volume_history[1] = long.Parse(tmp[count++]);

                    // 보유 항구 시설에 대한 수입
                    int port_number = int.Parse(tmp[count++]);

                    // Each owned port sends its index followed by four monthly figures.
                    for (int i = 0; i < port_number; i++ )
                    {
                        int port_idx = int.Parse(tmp[count++]);
                        g.gl.UserPort[port_idx].workshop_save[1] = long.Parse(tmp[count++]);
                        g.gl.UserPort[port_idx].fuel_tank_save[1] = long.Parse(tmp[count++]);
                        g.gl.UserPort[port_idx].trailer_income[1] = long.Parse(tmp[count++]);
                        g.gl.UserPort[port_idx].warehouse_income[1] = long.Parse(tmp[count++]);

                    }

                    // 배의 물동량 및 수익 기록을 한 회차씩 밀어주고 현재 회차를 초기화
                    for (int i = 0; i < g.gl.User.ship_num; i++ )
                    {
                        // Per ship, months 0 to 11 move up to 1 to 12, dropping the old 12, and
                        // the new month starts at 0.
                        for(int j = 11; j >= 0; j--)
                        {
                            g.gl.UserShip[i].shipments[j+1] = g.gl.UserShip[i].shipments[j];
                            g.gl.UserShip[i].profit[j+1] = g.gl.UserShip[i].profit[j];
                        }

                        g.gl.UserShip[i].shipments[0] = 0;
                        g.gl.UserShip[i].profit[0] = 0;
                    }
                }

                // 유류 가격 갱신
                for (int i = 0; i < Global.PortNum; i++)
                {
                    // Each port's price history moves up one (0 to 10 into 1 to 11) and the new
                    // price goes to [0], which departures use.
                    for (int j = 11; j > 0; j--)
                    {
                        g.gl.PortInfo[i].fuel_price[j] = g.gl.PortInfo[i].fuel_price[j-1];
                    }

                    g.gl.PortInfo[i].fuel_price[0] = int.Parse(tmp[count++]);
                }

                bool port_exist = false;

                // Each server news entry has six fields; event_type 1 also marks the port in arg0
                // as existing.
                news_cnt = int.Parse(tmp[count++]);

                for (int i = 0; i < news_cnt; i++)
                {
                    int event_type = int.Parse(tmp[count++]);
                    int arg0 = int.Parse(tmp[count++]);
                    int arg1 = int.Parse(tmp[count++]);
                    int arg2 = int.Parse(tmp[count++]);
                    int arg3 = int.Parse(tmp[count++]);
                    int news_value = int.Parse(tmp[count++]);

                    g.game_mgr.AddNewNews(event_type, news_value, 1, arg0, arg1, arg2, arg3);

                    if (event_type == 1)
                    {
                        int port_idx = arg0;
                        g.gl.PortInfo[port_idx].exist = 1;
                        port_exist = true;
                    }
                }

                int user_news_num = g.gl.UserNews.Count;
                int download_news_cnt = int.Parse(tmp[count++]);

                // The company news queue holds at most 10, oldest dropped first. Example: 8 queued
                // and 5 downloaded removes 3, leaving 10 after the new ones are added.
                if ((user_news_num + download_news_cnt) > 10)
                {
                    int remove_news_num = user_news_num + download_news_cnt - 10;

                    for (int i = 0; i < remove_news_num; i++)
                    {
                        g.gl.UserNews.Dequeue();
                    }
                }

                for (int i = 0; i < download_news_cnt; i++)
                {
                    Global.user_news news;
                    news = new Global.user_news();

                    // Each company news entry has four fields: company name, news index and two
                    // arguments.
                    news.company_name = tmp[count++];
                    news.news_idx = int.Parse(tmp[count++]);

                    news.args = new int[2];
                    news.args[0] = int.Parse(tmp[count++]);
                    news.args[1] = int.Parse(tmp[count++]);

                    g.gl.UserNews.Enqueue(news);
                }

                // 신규 뉴스가 추가되었을 때만 표시 및 사운드 처리
                if (news_cnt > 0)
                {
                    g.gl.IsNewNews = true;
                    g.gl.PlayEffect(SFX.NEW_NEWS);
                }

                if (g.game_main_vc != null)
                {
                    // 신규 리포트 표시 처리
                    if (month_settled == 1)
                    {
                        g.gl.PlayEffect(SFX.NEW_REPORT);
                        g.game_main_vc.ShowNewReportMark(true);
                    }

                    // The company news view is rebuilt only when the queue was empty before.
                    if (user_news_num <= 0 && download_news_cnt > 0)
                        g.game_main_vc.UpdateUserNews();
                }

                // 신규 항구가 등장한 경우
                if (port_exist == true && g.gm_mgr != null)
                    g.gm_mgr.UpdatePortDots();

                // The request carried CurrentTime, so the server now holds it.
                server_play_time = g.gl.CurrentTime;

                g.money_vc.UpdateValue();
                g.money_vc.UpdateDate();

                // In PlayMode 1 past the play end, the channel end is set to the current server
                // time and the clock stays stopped; otherwise it resumes at prev_game_speed unless
                // cash is below the game-over threshold, where message 45 is shown and its close
                // starts the channel removal.
                if (g.gl.PlayMode == 1 && g.gl.CurrentTime >= g.gl.PlayEndTime)
                {
                    g.gl.ChannelEndTime = g.gl.CurrentServerTime;
                }
                else
                {
                    // 자금이 부족할 경우 경고문을 처리해 준다.
                    if (g.gl.User.company_cash < g.game_mgr.GetGameOverCash())
                    {
                        ShowMessageBox((int)SHOW_MB_TYPE.OK, 45, null, true);
                    }
                    else if (g.gl.User.company_cash < 0)
                    {
                        // Negative cash above the threshold warns with the threshold amount and
                        // still resumes.
                        ShowMessageBox((int)SHOW_MB_TYPE.OK, 44, Currency.currencyLS(g.game_mgr.GetGameOverCash()) );

                        SetGameSpeed(prev_game_speed);
                    }
                    else
                    {
                        SetGameSpeed(prev_game_speed);
                    }
                }
            }
            else
            {
                ShowMessageBox((int)SHOW_MB_TYPE.OK, 2, null, true);
            }
        }
        else if (request_idx == (int)REQUEST.NAVIGATE_DONE)
        {
            string[] tmp = Regex.Split(content, "` ");
            if (tmp[tmp.Length - 1].Equals("navigate_done_ok"))
            {
                int ship_idx;
                int ship_ary_idx;

                // tmp[0] is the ship idx, mapped to the array index through UserShipArrayIndex.
                ship_idx = int.Parse(tmp[0]);
                ship_ary_idx = g.gl.UserShipArrayIndex[ship_idx];

                // Status 3 marks the voyage finished; short-contract fares, trust and experience
                // are paid now, not when the request was sent.
                g.gl.UserShip[ship_ary_idx].status = 3;

                // 단기계약 화물의 운임, 신용도, 경험치를 받고 화물을 내린다.
                for (int j = 0; j < g.gl.UserShip[ship_ary_idx].contract_num; j++)
                {
                    g.gl.User.company_cash += g.gl.UserShip[ship_ary_idx].contract_fare[j];
                    g.gl.User.company_value += g.gl.UserShip[ship_ary_idx].contract_fare[j];
                    g.gl.User.trust += g.gl.UserShip[ship_ary_idx].contract_earn_trust[j];
                    g.gl.User.experience += g.gl.UserShip[ship_ary_idx].contract_earn_exp[j];
                    g.gl.UserShip[ship_ary_idx].contract_item[j] = 0;
                }
                g.gl.UserShip[ship_ary_idx].contract_num = 0;
                g.gl.UserShip[ship_ary_idx].loads = 0;
                g.money_vc.UpdateValue();
                g.money_vc.UpdateExpAndTrust();

                ShowShipAction(g.gl.UserShip[ship_ary_idx].idx, ShipActionListUnit.ShipActionType.NavigationDone);

                if (g.game_main_vc != null)
                {
                    g.game_main_vc.ShowShipSimple(false);
                    g.game_main_vc.UpdateShipList();
                }

                // Tutorial step 58 advances when this arrival completes.
                if (g.gl.TutorialOn == true && g.gl.TutorialIdx == 58)
                {
                    g.tutorial_mgr.updateNextTutorial();
                }
                    

                // The arrival request carried CurrentTime, so the server now holds it.
                server_play_time = g.gl.CurrentTime;
            }
            else
            {
                ShowMessageBox((int)SHOW_MB_TYPE.OK, 2, null, true);
            }
        }
        else if (request_idx == (int)REQUEST.MAINTAIN_DONE)
        {
            string[] tmp = Regex.Split(content, "` ");
            if (tmp[tmp.Length - 1].Equals("maintain_done_ok"))
            {
                int ship_idx;
                int ship_ary_idx;

                ship_idx = int.Parse(tmp[0]);
                ship_ary_idx = g.gl.UserShipArrayIndex[ship_idx];

                g.gl.UserShip[ship_ary_idx].status = 0;
                // Maintenance comes from the reply in tmp[1], not from a local target.
                g.gl.UserShip[ship_ary_idx].int_maintenance = int.Parse(tmp[1]);
                g.gl.UserShip[ship_ary_idx].maintenance_end_time = 0;

                ShowShipAction(g.gl.UserShip[ship_ary_idx].idx, ShipActionListUnit.ShipActionType.MaintainDone);

                // 선택된 배의 정보창을 갱신한다.
                if (ship_ary_idx == g.gl.SelectedShipIdx && g.port_vc != null
                    && g.port_vc._ShipInfo != null)
                {
                    g.port_vc._ShipInfo.updateView();
                }

                if (g.game_main_vc != null)
                    g.game_main_vc.UpdateShipList();

                server_play_time = g.gl.CurrentTime;
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == (int)REQUEST.GET_SERVER_TIME)
        {
            string[] tmp = Regex.Split(content, "` ");
            if (tmp[tmp.Length - 1].Equals("get_server_time_ok"))
            {
                // Server time and the channel limit come back as tmp[0] and tmp[1].
                g.gl.CurrentServerTime = long.Parse(tmp[0]);
                g.gl.ChannelProceedTime = int.Parse(tmp[1]);

                g.money_vc.UpdateDate();
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if(request_idx == (int)REQUEST.TRIGGER_EVENT)
        {
            string[] tmp = Regex.Split(content, "` ");
            if (tmp[tmp.Length - 1].Equals("trigger_event_ok"))
            {
                int ship_idx;
                int ship_ary_idx;

                ship_idx = int.Parse(tmp[0]);
                ship_ary_idx = g.gl.UserShipArrayIndex[ship_idx];

                // Both event kinds put the ship in status 4, which CheckShipEventTriggered finds
                // later to reopen the window; only the pirate kind also places a storm icon.
                if (g.gl.UserShip[ship_ary_idx].event_type == (int)SHIP_EVENT_TYPE.HIDDEN_FEE)
                {
                    g.gl.UserShip[ship_ary_idx].status = 4;

                    LoadEventVC(g.gl.UserShip[ship_ary_idx].event_type, ship_ary_idx);

                }
                else if (g.gl.UserShip[ship_ary_idx].event_type == (int)SHIP_EVENT_TYPE.PIRATE_EMERGENCY)
                {
                    g.gl.UserShip[ship_ary_idx].status = 4;
                    LoadEventVC(g.gl.UserShip[ship_ary_idx].event_type, ship_ary_idx);

                    // 폭풍 아이콘을 표시함
                    if (g.gm_mgr != null)
                        g.gm_mgr.MakeStormIcon(ship_ary_idx);
                }

                if (g.game_main_vc != null)
                    g.game_main_vc.UpdateShipList();

                // 이벤트가 발생한 배를 선택하도록 한다.
                if (g.gm_mgr != null)
                {
                    g.gm_mgr.ForceToSelectShip(ship_ary_idx);
                }
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == (int)REQUEST.MAKE_EVENT)
        {
            string[] tmp = Regex.Split(content, "` ");
            if (tmp[tmp.Length - 1].Equals("make_event_ok"))
            {
                int ship_idx;
                int ship_ary_idx;

                ship_idx = int.Parse(tmp[0]);
                ship_ary_idx = g.gl.UserShipArrayIndex[ship_idx];

                // The event becomes live only now; until this reply CheckShipEvent does not see
                // it.
                g.gl.UserShip[ship_ary_idx].event_type = g.gl.UserShip[ship_ary_idx].tmp_event_type;
                g.gl.UserShip[ship_ary_idx].event_time = g.gl.UserShip[ship_ary_idx].tmp_event_time;
                g.gl.UserShip[ship_ary_idx].event_period = g.gl.UserShip[ship_ary_idx].tmp_event_period;
                g.gl.UserShip[ship_ary_idx].event_arg0 = g.gl.UserShip[ship_ary_idx].tmp_event_arg0;
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }
        else if (request_idx == (int)REQUEST.NAVIGATE_START)
        {
            string[] tmp = Regex.Split(content, "` ");
            if (tmp[tmp.Length - 1].Equals("navigate_start_ok"))
            {
                // The voyage event prepared in NavigateShip is sent only after the departure is
                // accepted; tmp_event_type above 0 means one was created.
                int ship_ary_idx = g.gl.UserShipArrayIndex[int.Parse(tmp[0])];

                // 이벤트가 생성된 배의 정보를 서버로 전송한다.
                if (g.gl.UserShip[ship_ary_idx].tmp_event_type > 0)
                {
                    string postData = String.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}` {7}` {8}"
                                                    , Global.GetRequestID()
                                                    , g.gl.UserShip[ship_ary_idx].idx, g.gl.UserShip[ship_ary_idx].tmp_event_type
                                                    , g.gl.UserShip[ship_ary_idx].tmp_event_time, g.gl.UserShip[ship_ary_idx].tmp_event_period
                                                    , g.gl.UserShip[ship_ary_idx].tmp_event_arg0, g.gl.CurrentTime
                                                    , g.gl.UserID, g.gl.Passwd);
                    RequestToServer("ship/make_event.php", postData, true, (int)REQUEST.MAKE_EVENT);
                }

                // 실린 화물이 빠진 항구 정보를 다시 받는다.
                if (g.port_vc != null)
                    g.game_mgr.GoPort();
            }
            else
            {
                ShowMessageBox((int)SHOW_MB_TYPE.OK, 2, null, true);
            }
        }
        else if (request_idx == (int)REQUEST.MAINTAIN_START)
        {
            // Only failure is acted on; the maintenance state set locally in MaintainShip stays as
            // is.
            if (content.Equals("maintain_start_ok") == false)
                ShowMessageBox((int)SHOW_MB_TYPE.OK, 2, null, true);
        }
        else if (request_idx == (int)REQUEST.REMOVE_USERINFO_IN_CHANNEL)
        {
            if (content.Equals("remove_userinfo_in_channel_ok"))
            {
                // Local data is reset before logging out with the channel-removal reason.
                g.game_mgr.ResetLocalData();
                g.game_mgr.LogOut(GameManager.LOGOUT_TYPE.REMOVE_USREINFO);
            }
            else
            {
                ShowNetworkErrorMessage(content);
            }
        }

    }
}
