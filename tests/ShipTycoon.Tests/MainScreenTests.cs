/*
 * Drives the game client end to end through its main screen, with an in-process server holding the
 * ServerState company records. Each test changes a company on the server, restarts or runs the
 * client, then checks the client's globals in g.gl, its views and the server record against one
 * another. Play gives a fresh registration with both start popups closed. PlaySailing adds a ship
 * on the server and logs in again, so the client loads it with the clock running or stopped
 * according to the ship's status. Time passes only through Game.RunUntil, Player.RunFor and
 * Player.Frame, and GameTimer.GetGameSpeed reads 0 whenever the clock is stopped.
 */
using System;
using System.Linq;
using ServerState;
using ServerShip = ServerState.Ship;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

// J6 (the game clock), J7 (the main screen) and J13 (the ship action list) with the server stand-in in-process.
public class MainScreenTests
{
    /// <summary>
    /// Looks up the server record of the logged-in user; Single throws unless exactly one company
    /// carries that UserID.
    /// </summary>
    static Company Company() { return Game.World.Companies.Single(c => c.UserID == g.gl.UserID); }

    // A new player in GameMain with the start popups closed.
    static Company Play(string name)
    {
        Game.Start();
        Game.Register(name);
        // The two start popups are awaited and closed one after the other, the credit bonus first
        // and then the daily bonus; the half second that follows lets the main screen settle
        // before the company is read.
        Game.RunUntil(() => Game.View<CreditBonusVC>() != null);
        Game.View<CreditBonusVC>().OnClose();
        Game.RunUntil(() => Game.View<DailyBonusVC>() != null);
        Game.View<DailyBonusVC>().OnClose();
        Player.RunFor(0.5f);
        return Company();
    }

    [Fact]
    public void ClockRunsADayAndAMonthEndSettlesTheAccountsThenStopsAndSavesThePlayTime()
    {
        Company company = Play("Clock Line");
        // The branch makes BranchOperationCost the charge that the month end below must settle.
        company.Ports.Add(new UserPort { Port = company.MainPort, Branch = 1 });
        // Two user news entries differ only in the company name, so the assertions can show which
        // of them the main screen keeps.
        Game.World.UserNews.Add(new UserNews { Company = "Rival Line", NewsIdx = 2, Arg0 = 40 });
        Game.World.UserNews.Add(new UserNews { Company = "Clock Line", NewsIdx = 2, Arg0 = 41 });
        long cash = g.gl.User.company_cash;
        int fuel = g.gl.PortInfo[5].fuel_price[0];
        // CurrentTime keeps the day in its leading digits and a count within the day in its last
        // two digits; the calendar test shows ...99 turning into the next day's ...00. This value
        // sits near the end of the month's last day, so the month end arrives within seconds of
        // play.
        g.gl.CurrentTime = 2020013190;

        // From the stopped start, play and then one speed step leave the game speed at 2.
        g.game_timer.OnPlayPause();
        g.game_timer.OnChangeGameSpeed(1);
        Assert.Equal(2, GameTimer.GetGameSpeed());
        // The first change of cash is the month-end settlement; the branch cost is the only charge
        // expected, and the client's cash, the server's cash and the money view's text must all
        // agree.
        Game.RunUntil(() => g.gl.User.company_cash != cash, 5f);
        Assert.Equal(cash - Game.World.C("BranchOperationCost"), g.gl.User.company_cash);
        Assert.Equal(company.Cash, g.gl.User.company_cash);
        Assert.Equal("$" + Currency.currency(company.Cash), g.money_vc.textCash.text);
        // operation_exp[1] now holds the branch cost. The fuel price that port 5 showed in slot 0
        // before the month end must now sit in slot 1.
        Assert.Equal(Game.World.C("BranchOperationCost"), g.gl.User.operation_exp[1]);
        Assert.Equal(fuel, g.gl.PortInfo[5].fuel_price[1]);
        // The report badge is lit and the news line shows only the other company's branch news for
        // port 40; the client's list keeps a single entry.
        Assert.True(g.game_main_vc.objNewReport.activeSelf);
        Assert.Equal("Rival Line opened a branch in " + g.gl.PortInfo[40].name + ".", g.game_main_vc.textUserNews.text);
        Assert.Single(g.gl.UserNews);
        // After the next day begins, the speed chosen before the month end is still 2, so the
        // settlement leaves it alone.
        Game.RunUntil(() => g.gl.CurrentTime >= 2020020110, 2f);
        Assert.Equal(2, GameTimer.GetGameSpeed());
        Assert.Equal("2020.02.01", g.money_vc.textDate.text);

        // Pausing stops the clock and saves the play time: the server's company Time catches up
        // with the client's CurrentTime.
        g.game_timer.OnPlayPause();
        Game.RunUntil(() => company.Time == g.gl.CurrentTime, 2f);
        Assert.Equal(0, GameTimer.GetGameSpeed());
        Assert.Empty(Player.Errors);
    }

    // A ship of the new company sailing from its main port to port 40 since the start, arriving in 2030.
    static ServerShip Sailing()
    {
        // Uses the last company, which is the one just registered. Port holds the departure and
        // destination followed by three unused route slots at -1, and ArrivalTime lies far beyond
        // any time these tests reach, so the ship stays at sea.
        Company c = Game.World.Companies.Last();
        return new ServerShip { Idx = 1, Model = 0, Name = "Sea Lark", Status = 1, RegularSpeed = 13, Port = new[] { c.MainPort, 40, -1, -1, -1 },
            DepartTime = 2020010100, ArrivalTime = 2030010100 };
    }

    // The new company's ship loaded with a relogin: sailing (the clock then runs) or in another status.
    static Company PlaySailing(string name, int status = 1)
    {
        Game.Start();
        Game.Register(name);
        // The credit bonus popup shows that registration is complete before the server record is
        // changed.
        Game.RunUntil(() => Game.View<CreditBonusVC>() != null);
        ServerShip ship = Sailing();
        // The given status replaces the sailing 1 before the ship is stored on the server.
        ship.Status = status;
        Company().Ships.Add(ship);
        // Restart logs in again so that the client loads the ship. The wait expects the clock to
        // run on its own only for a sailing ship (status 1) and to stay stopped for any other
        // status.
        Game.Restart();
        Game.RunUntil(() => g.game_main_vc != null && GameTimer.GetGameSpeed() == (status == 1 ? 1 : 0));
        return Company();
    }

    [Fact]
    public void MainScreenShowsTheShipOpensItsWindowsWithTheClockStoppedAndWithdrawsToTitle()
    {
        Company company = PlaySailing("Window Line");
        // With its one ship at sea, textUnregularAnchorShipNum reads 0.
        Assert.Equal("0", g.game_main_vc.textUnregularAnchorShipNum.text);
        // In a new channel the end countdown starts just under 30 days.
        Assert.StartsWith("Game ends in : 29d 23h", g.game_main_vc.textChannelEndTime.text);
        // One second of play moves the ship's map position, which shows that the clock runs after
        // the relogin.
        Vector3 start = g.gm_mgr.GetShipPosition(0);
        Player.RunFor(1f);
        Assert.NotEqual(start, g.gm_mgr.GetShipPosition(0));
        // Tapping the map object named after port 40 selects that port and fills the port info
        // panel.
        Tap(g.gm_mgr.transform.Find(g.gl.PortInfo[40].name).gameObject);
        Assert.Equal(40, g.gl.SelectedPortIdx);
        Assert.Equal(g.gl.PortInfo[40].name, g.game_main_vc.port_simple_info.textPortName.text);
        // Tapping the ship closes the port info, fills the ship panel and marks the ship in the
        // list with "> " and its destination.
        Tap(g.gm_mgr.transform.Find("Sea Lark").gameObject);
        Assert.False(g.game_main_vc.IsPortSimpleInfoActive());
        Assert.Equal("Sea Lark", g.game_main_vc.ship_simple.textShipName.text);
        Assert.Contains("> Sea Lark - " + g.gl.PortInfo[40].name, g.game_main_vc.ship_list.textShips.text);

        // The news goes to both sides, a server record and a client entry flagged by IsNewNews.
        // Bottom button 3 then clears the badge and opens the news view, whose line is built from
        // message 13 and port argument 7.
        Game.World.News.Add(new News { Msg = 13, Arg1 = 7, Date = 20200101 });
        g.gl.News.Add(new Global.news { msg_index = 13, arg = new[] { 7, 20200110, 0, 0 }, date = 20200101 });
        g.gl.IsNewNews = true;
        g.game_main_vc.OnTouchBottomButton(3);
        Assert.False(g.game_main_vc.objNewNews.activeSelf);
        Game.RunUntil(() => g.news_vc != null);
        Assert.Contains("2020.01.01 Strike at " + g.gl.PortInfo[7].name + ".", g.news_vc.textNews.text);
        g.news_vc.OnClose();

        // Upper button 2 opens mail and stops the clock, and closing it resumes at speed 1. The
        // options window does the same even after auto time play is switched off and stored as 0.
        g.game_main_vc.OnTouchUpperButton(2);
        Assert.Equal(0, GameTimer.GetGameSpeed());
        Game.View<MailVC>().OnClose();
        Assert.Equal(1, GameTimer.GetGameSpeed());
        g.game_main_vc.OnTouchSettingButton(1);
        Game.View<OptionVC>().OnToggleAutoTimePlay();
        Assert.Equal(0, PlayerPrefs.GetInt("AUTO_TIME_PLAY"));
        Game.View<OptionVC>().OnClose();
        Assert.Equal(1, GameTimer.GetGameSpeed());

        // The in-app window shows the 108 credits of a new company, and closing it also resumes
        // the clock.
        g.game_mgr.LoadInAppVC();
        Assert.Equal("108", Game.View<InAppVC>().textCredit.text);
        Game.View<InAppVC>().OnClose();
        Assert.Equal(1, GameTimer.GetGameSpeed());

        // Withdrawal asks for confirmation, then returns to Title and the server drops the
        // company.
        g.game_main_vc.OnWithdrawFromChannel();
        Assert.Equal("Your company will leave this channel. Continue?", Game.View<DoubleConfirmMessageVC>().textMessage.text);
        Game.View<DoubleConfirmMessageVC>().OnConfirm();
        Game.RunUntilScene("Title");
        Assert.DoesNotContain(company, Game.World.Companies);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void OnlyAResumeAfterMoreThanFiveSecondsLogsInAgainAndANewerServerVersionLogsOutWithTheUpdatePrompt()
    {
        PlaySailing("Pause Line");
        GameObject manager = g.game_mgr.gameObject;
        // A pause followed at once by a resume keeps the client in GameMain.
        manager.SendMessage("OnApplicationPause", true);
        manager.SendMessage("OnApplicationPause", false);
        Player.RunFor(0.5f);
        Assert.Equal("GameMain", SceneManager.GetActiveScene().name);

        manager.SendMessage("OnApplicationPause", true);
        // Setting BACKGROUND_TIME six seconds back makes the resume count as more than five
        // seconds away. The client goes back through Title, logs in again and returns to the main
        // screen with the sailing ship's clock running.
        PlayerPrefs.SetString("BACKGROUND_TIME", (g.game_mgr.UnixTimeNow() - 6).ToString());
        manager.SendMessage("OnApplicationPause", false);
        Game.RunUntilScene("Title");
        Game.RunUntil(() => g.game_main_vc != null && GameTimer.GetGameSpeed() == 1);

        // A NewMail flag on the server reaches the main screen's mail badge through CheckNewMail.
        Company().NewMail = 1;
        g.game_mgr.CheckNewMail();
        Game.RunUntil(() => g.game_main_vc.objNewMail.activeSelf, 2f);

        // When the server reports a newer version, the same check shows a message naming 1.3.0 and
        // leaves the client on Title.
        Game.Settings.Version = "1.3.0";
        g.game_mgr.CheckNewMail();
        Assert.Contains("1.3.0", Game.Message());
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EscapeTogglesTheQuitBoxWhoseOkSavesThePlayTimeAndEndsTheApp()
    {
        Company company = PlaySailing("Quit Line");
        Player.RunFor(1f);
        // Escape opens the quit box and a second Escape closes it; the two frames give the close
        // time to take effect before the null check.
        Input.PressKey(KeyCode.Escape);
        Player.Frame();
        Assert.Equal("Quit the game?", Game.View<QuitVC>().textMessage.text);
        Input.PressKey(KeyCode.Escape);
        Player.Frames(2);
        Assert.Null(Game.View<QuitVC>());

        Input.PressKey(KeyCode.Escape);
        Player.Frame();
        // OK asks the application to quit. Once the request is seen, the flag is cleared; by then
        // the play time has been saved (company.Time equals CurrentTime) and the clock has
        // stopped.
        Game.View<QuitVC>().OnOk();
        Game.RunUntil(() => Application.QuitRequested, 2f);
        Application.QuitRequested = false;
        Assert.Equal(g.gl.CurrentTime, company.Time);
        Assert.Equal(0, GameTimer.GetGameSpeed());
    }

    [Fact]
    public void ChannelEndStopsTheClockAndOpensTheGameEndBox()
    {
        PlaySailing("Last Day Line");
        // The channel end is set two seconds after the server time. Within four seconds of play
        // the clock stops and the end-processing box opens with its message.
        g.gl.ChannelEndTime = DateFunc.getTimeSince(g.gl.CurrentServerTime, 2);
        Game.RunUntil(() => Game.View<GameEndProcessingVC>() != null, 4f);
        Assert.Equal(0, GameTimer.GetGameSpeed());
        Assert.Equal("The channel has ended. The final results are being settled.", Game.View<GameEndProcessingVC>().textMessage.text);

        // The server clock is moved 31 days ahead before the box's OK; the completion window must
        // then load and IsGameEnd must be set.
        Game.Settings.Clock = () => DateTime.Now.AddDays(31);
        Game.View<GameEndProcessingVC>().OnOk();
        Game.RunUntil(() => GameObject.Find("GameCompleteVC(Clone)") != null);
        Assert.True(g.gl.IsGameEnd);
    }

    // J27: a start after the game end shows the result; closed, the main screen offers the withdraw, which leads
    // to Title (with no connecting box left over it).
    [Fact]
    public void AStartAfterTheGameEndShowsTheResultThenTheMainScreenOffersTheWithdraw()
    {
        Company company = Play("Final Line");
        // The end results are written on the server, and the relogin shows them in the ending
        // view. The wait for a non-empty title covers the text being filled in after the view
        // appears, and 80000000 prints with grouping as $80,000,000.
        company.Value = 80000000;
        company.GameEnd = true;
        company.GameEndStarPoint = 3;
        company.GameEndRewardCredit = 150;
        Game.Restart();
        Game.RunUntil(() => g.ending_vc != null && g.ending_vc.textTitle.text != "");
        Assert.Equal("Game complete", g.ending_vc.textTitle.text);
        Assert.Equal("Ranking : 1", g.ending_vc.textRank.text);
        Assert.Equal("Company value : $80,000,000", g.ending_vc.textValue.text);
        Assert.Equal("Points : 3", g.ending_vc.textStarPoint.text);
        Assert.Equal("Reward credit : 150", g.ending_vc.textRewardCredit.text);

        // The window is kept before closing so that its name can be searched for one frame later,
        // when it must be gone.
        GameObject window = g.ending_vc.gameObject;
        g.ending_vc.OnClose();
        Player.Frame();
        Assert.Null(GameObject.Find(window.name));
        // After the game end the main screen offers the withdraw button, which leads through
        // confirmation to Title.
        Assert.True(g.game_main_vc.buttonWithdraw.gameObject.activeSelf);
        g.game_main_vc.OnWithdrawFromChannel();
        Game.View<DoubleConfirmMessageVC>().OnConfirm();
        Game.RunUntilScene("Title");
        // Two seconds on Title give any leftover connecting box time to appear before the check
        // that there is none.
        Player.RunFor(2f);
        Assert.Null(GameObject.Find("ConnectingVC(Clone)"));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void ShipActionsStackTheirUnitsAndClosingOneRestacksTheRest()
    {
        // Status 3 on relogin puts an arrival unit at the front with no close button, and the
        // clock stays stopped.
        PlaySailing("Action Line", 3);
        ShipActionList list = g.ship_action_list_vc;
        ShipActionListUnit front = Game.View<ShipActionListUnit>();
        Assert.Equal("Sea Lark has arrived at " + g.gl.PortInfo[40].name + ".", front.textMessage.text);
        Assert.False(front.buttonClose.gameObject.activeSelf);
        Assert.Equal(0, GameTimer.GetGameSpeed());

        // A second action stacks behind the front unit at alpha 0.9, with its confirm disabled and
        // an offset of (40, -20).
        list.AddShipAction(1, ShipActionListUnit.ShipActionType.MaintainDone);
        ShipActionListUnit second = list.trBackground.GetComponentsInChildren<ShipActionListUnit>().First();
        Assert.Equal(0.9f, second.canvas_group.alpha, 3);
        Assert.False(second.buttonConfirm.interactable);
        Assert.Equal(new Vector2(40f, -20f), second.RectTr.anchoredPosition);

        // Confirming the front unit selects its port 40 and ship index 0 and brings the next unit
        // forward at alpha 1, interactable, at position zero. An action is still listed, and the
        // Port scene opens on port 40 with the ship.
        front.buttonConfirm.onClick.Invoke();
        Player.Frame();
        Assert.Equal(40, g.gl.SelectedPortIdx);
        Assert.Equal(0, g.gl.SelectedShipIdx);
        Assert.True(second.buttonConfirm.interactable);
        Assert.Equal(1f, second.canvas_group.alpha, 3);
        Assert.Equal(Vector2.zero, second.RectTr.anchoredPosition);
        Assert.True(list.IsActionExist());
        Game.RunUntilScene("Port");
        Game.RunUntil(() => g.port_vc != null && g.port_vc.textPortName.text == g.gl.PortInfo[40].name);
        Assert.Equal("Sea Lark", g.port_vc._ShipInfo.textShipName.text);
        Assert.Empty(Player.Errors);
    }

    [Theory]
    [InlineData(2020022899, 2020022900, "2020.02.29")]
    [InlineData(2021022899, 2021030100, "2021.03.01")]
    [InlineData(2020123199, 2021010100, "2021.01.01")]
    public void TheCalendarRollsOverAtTheEndOfTheDayMonthAndYear(int time, int next_day, string date)
    {
        // Each case starts one tick before the day ends, and the clock must roll to the next day's
        // ...00 while running at speed 1. The leap-year case stays in February, the other year
        // turns to March, and the last case turns to the next year.
        PlaySailing("Calendar Line");
        g.gl.CurrentTime = time;
        Game.RunUntil(() => g.gl.CurrentTime >= next_day && GameTimer.GetGameSpeed() == 1, 3f);
        // Dividing by 100 drops the count within the day, so only the day is compared.
        Assert.Equal(next_day / 100, g.gl.CurrentTime / 100);
        Assert.Equal(date, g.money_vc.textDate.text);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void AMonthEndBelowZeroCautionsAndRunsOnButBelowTheGameOverCashTheCompanyLeavesTheChannel()
    {
        Company company = PlaySailing("Deep Red");
        // Cash of -5 at the last tick of January lets the month end charge 31 days of the model 0
        // ship's DailyCost. Cash stays below zero but above the bankruptcy line, so the caution
        // shows and the clock keeps speed 1.
        company.Cash = -5;
        g.gl.CurrentTime = 2020013199;
        Assert.Equal("Caution: your cash is below zero. Below -$10,000,000 your company goes bankrupt.", Game.Message());
        Assert.Equal(-5 - 31 * Game.World.Models[0].DailyCost, g.gl.User.company_cash);
        Assert.Equal(1, GameTimer.GetGameSpeed());
        Game.View<MessageVC>().OnOk();
        Game.RunUntil(() => Game.View<MessageVC>() == null);

        // -20,000,000 is below the -10,000,000 line named in the caution. The February month end
        // of the leap year makes the company bankrupt and stops the clock; after OK the company
        // leaves the channel and the client returns to Title.
        company.Cash = -20000000;
        g.gl.CurrentTime = 2020022999;
        Assert.Equal("Your company has gone bankrupt and leaves this channel.", Game.Message());
        Assert.Equal(0, GameTimer.GetGameSpeed());
        Game.View<MessageVC>().OnOk();
        Game.RunUntilScene("Title");
        Assert.DoesNotContain(company, Game.World.Companies);
    }

    [Fact]
    public void TheClockResumesOnlyWhenTheLastSubviewClosesNotAfterThePlayerPausedItAndPlayRestartsAtItsSpeed()
    {
        PlaySailing("Resume Line");
        // Two subviews are open and StopTimer(0) stops the clock. Closing subview 7 with true does
        // not resume it because subview 8 is still open.
        g.game_mgr.AddSubviewId(7);
        g.game_mgr.AddSubviewId(8);
        g.game_timer.StopTimer(0);
        g.game_mgr.OnSubviewClose(7, true);
        Assert.Equal(0, GameTimer.GetGameSpeed());
        // With AutoTimePlay off, closing the last subview with false leaves the clock stopped, and
        // only ResumeTimer(true) restarts it at speed 1.
        g.gl.AutoTimePlay = false;
        g.game_mgr.OnSubviewClose(8, false);
        Assert.Equal(0, GameTimer.GetGameSpeed());
        g.game_timer.ResumeTimer(true);
        Assert.Equal(1, GameTimer.GetGameSpeed());

        // Speed 2 survives a pause followed by play.
        g.game_timer.OnChangeGameSpeed(1);
        g.game_timer.OnPlayPause();
        g.game_timer.OnPlayPause();
        Assert.Equal(2, GameTimer.GetGameSpeed());
        // Once the player has paused, a subview closing with true does not restart the clock.
        g.game_timer.OnPlayPause();
        g.game_mgr.AddSubviewId(9);
        g.game_timer.StopTimer(0);
        g.game_mgr.OnSubviewClose(9, true);
        Assert.Equal(0, GameTimer.GetGameSpeed());
    }

    // A finger down on a map object, as the host's tap does.
    static void Tap(GameObject target)
    {
        // The event system receives the tap, and the input receives a touch beginning at the
        // object's world position. One frame lets the map's handlers read both.
        EventSystem.current.Tap(target);
        Input.SetTouches(new[] { new Touch { position = target.transform.position, phase = TouchPhase.Began } });
        Player.Frame();
    }

    /// <summary>
    /// Counts storm icons under the map manager by the name their instances carry.
    /// </summary>
    static int StormIcons() { return g.gm_mgr.GetComponentsInChildren<Transform>().Count(t => t.name == "prefabStormIcon(Clone)"); }

    [Fact]
    public void APendingPirateEventShowsItsPopupAndStormIconAndTheShipSailsOnAfterItsWait()
    {
        Game.Start();
        Game.Register("Storm Line");
        Game.RunUntil(() => Game.View<CreditBonusVC>() != null);
        ServerShip ship = Sailing();
        // The pending event fills the pirates popup, and EventArg0 is the sum printed as
        // $3,000,000; one storm icon marks the ship on the map.
        ship.Status = 4; ship.EventType = 3; ship.EventArg0 = 3000000; ship.EventPeriod = 200;
        Company().Ships.Add(ship);
        Game.Restart();
        Game.RunUntil(() => Game.View<EventVC>() != null);
        Assert.Equal("Pirates stopped Sea Lark on the way to " + g.gl.PortInfo[40].name + " and asked for $3,000,000. It waits at sea for a while.",
            Game.View<EventVC>().textMessage.text);
        Assert.Equal(1, StormIcons());

        // Closing the popup moves the ship to status 5, with event_time 200 seconds after
        // CurrentTime. Play and two speed steps then run the wait out until the ship is back at
        // status 1, and one frame later the storm icon is gone.
        Game.View<EventVC>().OnClose();
        Assert.Equal(5, g.gl.UserShip[0].status);
        Assert.Equal(DateFunc.addSecToDate(g.gl.CurrentTime, 200), g.gl.UserShip[0].event_time);
        g.game_timer.OnPlayPause();
        g.game_timer.OnChangeGameSpeed(1);
        g.game_timer.OnChangeGameSpeed(1);
        Game.RunUntil(() => g.gl.UserShip[0].status == 1, 6f);
        Player.Frame();
        Assert.Equal(0, StormIcons());
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void TheChannelLimitStopsTheClockWithItsMessageSavesThePlayTimeAndPlayCannotRestartIt()
    {
        Company company = PlaySailing("Limit Line");
        // ChannelProceedTime is set five seconds of game time ahead. The limit message shows, the
        // clock stops exactly at that time, and the server's saved Time catches up.
        g.gl.ChannelProceedTime = DateFunc.addSecToDate(g.gl.CurrentTime, 5);
        Assert.StartsWith("You have used up your play time for now.", Game.Message());
        Assert.Equal(0, GameTimer.GetGameSpeed());
        Assert.Equal(g.gl.ChannelProceedTime, g.gl.CurrentTime);
        Game.RunUntil(() => company.Time == g.gl.CurrentTime, 2f);

        // After OK, play does not restart the clock; it repeats the limit message.
        Game.View<MessageVC>().OnOk();
        Game.RunUntil(() => Game.View<MessageVC>() == null);
        g.game_timer.OnPlayPause();
        Assert.Equal(0, GameTimer.GetGameSpeed());
        Assert.StartsWith("You have used up your play time for now.", Game.Message());
    }

    [Fact]
    public void TheShipyardWhileTheClockRunsAsksToStopItThenSavesTheTimeAndOpensBuyShip()
    {
        Company company = PlaySailing("Yard Line");
        Player.RunFor(0.5f);
        // Bottom button 1 with the clock running asks first, because time stops in the shipyard.
        // OK loads BuyShip with the clock stopped and the time saved on the server.
        g.game_main_vc.OnTouchBottomButton(1);
        Assert.Equal("Time stops while you are in the shipyard. Go to the shipyard?", Game.Message());
        Game.View<MessageVC>().OnOk();
        Game.RunUntilScene("BuyShip");
        Assert.Equal(0, GameTimer.GetGameSpeed());
        Assert.Equal(g.gl.CurrentTime, company.Time);
    }

    static void Ok()
    {
        // Confirms the open message and waits until it is gone, so the next check does not read
        // the old one.
        Game.View<MessageVC>().OnOk();
        Game.RunUntil(() => Game.View<MessageVC>() == null);
    }

    // J23: experience 20 and trust 30 earn licences 1 and 2: the main screen's mark, the licence window in the user
    // profile takes them one by one, then the contract and bidding buttons show and the shipyard sells type 1.
    [Fact]
    public void EarnedLicencesShowTheMarkAndAreTakenInTheWindowUntilTheNextIsNotEarned()
    {
        Game.Start();
        Game.Register("Licence Line");
        Game.RunUntil(() => Game.View<CreditBonusVC>() != null);
        Company company = Company();
        // Experience and trust are raised on the server before the relogin, and the wait on trust
        // 30 shows that the client has loaded them. At licence 0 the mark is lit and bottom button
        // 0 is hidden.
        company.Experience = 20;
        company.Trust = 30;
        Game.Restart();
        Game.RunUntil(() => g.game_main_vc != null && g.gl.User.trust == 30);
        Assert.True(g.game_main_vc.objNewLicense.activeSelf);
        Assert.False(g.game_main_vc.buttonBottom[0].gameObject.activeSelf);

        // Settings button 2 opens the profile, whose licence text is filled after opening, hence
        // the wait.
        g.game_main_vc.OnTouchSettingButton(2);
        UserProfileVC window = Game.View<UserProfileVC>();
        Game.RunUntil(() => window.textLicense.text == "License 0");
        Assert.Equal("License 1 needs experience 20", window.textNextLicense.text);
        Assert.False(window.buttonTrustReward.gameObject.activeSelf);
        // Licence 1 needs experience 20 and licence 2 needs trust 30%, both met, so both takes
        // succeed. The mark stays after the first take and clears after the second, because
        // licence 3's experience 120 is not met.
        window.OnGetLicense();
        Game.RunUntil(() => g.gl.User.license == 1);
        Assert.Equal("License 2 needs trust 30%", window.textNextLicense.text);
        Assert.True(g.game_main_vc.objNewLicense.activeSelf);
        window.OnGetLicense();
        Game.RunUntil(() => g.gl.User.license == 2);
        Assert.Equal("License 3 needs experience 120", window.textNextLicense.text);
        Assert.False(g.game_main_vc.objNewLicense.activeSelf);
        // Licence 2 shows bottom buttons 0 and 5, and the server records user news 4 and 5 for
        // this company.
        Assert.True(g.game_main_vc.buttonBottom[0].gameObject.activeSelf && g.game_main_vc.buttonBottom[5].gameObject.activeSelf);
        Assert.Equal(new[] { 4, 5 }, Game.World.UserNews.Where(n => n.Company == "Licence Line").Select(n => n.NewsIdx));

        // A third take is refused with its message, and the server's licence stays 2.
        window.OnGetLicense();
        Assert.Equal("Your company has not earned the next license yet.", Game.Message());
        Ok();
        Assert.Equal(2, company.License);
        window.OnClose();
        // In the shipyard the object named "1" is tapped, and buying it opens the confirm window.
        g.game_main_vc.OnTouchBottomButton(1);
        Game.RunUntil(() => g.buy_ship_vc != null);
        EventSystem.current.Tap(GameObject.Find("1"));
        g.buy_ship_vc.OnBuy();
        Assert.True(g.buy_ship_vc.BuyShipConfirmWindow.activeSelf);
        Assert.Empty(Player.Errors);
    }

    // CheckNewLicense's branches as the window and the server stand-in read them: licence 1 leads on by trust, the
    // others by experience, licence 5 by nothing; the trust reward once, only for a paid account or 3 in-app purchases.
    [Fact]
    public void TheNextLicenceIsEarnedByTrustFromLicenceOneElseByExperienceAndTheTrustRewardOnlyWhenPaid()
    {
        Company company = Play("Rule Line");
        // Set writes licence, experience and trust to the server and the client alike before
        // CheckNewLicense, so the flag is computed from matching values.
        void Set(int license, int experience, int trust)
        {
            company.License = g.gl.User.license = license;
            company.Experience = g.gl.User.experience = experience;
            company.Trust = g.gl.User.trust = trust;
            g.game_timer.CheckNewLicense();
        }
        // From licence 1 trust decides: 29 falls short even with experience 1000, and 30 is
        // enough.
        Set(1, 1000, 29);
        Assert.False(g.gl.IsNewLicense);
        Set(1, 0, 30);
        Assert.True(g.game_main_vc.objNewLicense.activeSelf);
        // From licence 3 experience decides: 249 falls short even with trust 1000, and 250 is
        // enough.
        Set(3, 249, 1000);
        Assert.False(g.gl.IsNewLicense);
        Set(3, 250, 0);
        Assert.True(g.gl.IsNewLicense);
        // Licence 5 leads to no further licence, and trust 79 does not reach the trust reward.
        Set(5, 100000, 79);
        Assert.False(g.game_main_vc.objNewLicense.activeSelf);

        g.game_main_vc.OnTouchSettingButton(2);
        UserProfileVC window = Game.View<UserProfileVC>();
        // The client is set to licence 0 with experience 20, but the server's experience is
        // lowered to 19, so the server refuses with license_not_earned.
        Set(0, 20, 0);
        company.Experience = 19;
        window.OnGetLicense();
        Assert.Equal("A network error occurred. [license_not_earned]", Game.Message());
        Ok();

        // At licence 5 with trust 80 but no payment, the flag stays off and the server refuses the
        // reward.
        Set(5, 0, 80);
        Assert.False(g.gl.IsNewLicense);
        window.OnTrustReward();
        Assert.Equal("A network error occurred. [trust_reward_not_earned]", Game.Message());
        Ok();
        // Three in-app purchases make the reward earned. Taking it adds 50 to the 108 credits held
        // and sets trust_reward to 1, after which both the flag and the button are off.
        company.InAppSum = g.gl.User.in_app_sum = 3;
        Set(5, 0, 80);
        Assert.True(g.gl.IsNewLicense);
        window.OnTrustReward();
        Game.RunUntil(() => g.gl.User.trust_reward == 1);
        Assert.Equal(108 + 50, g.gl.User.credit);
        Assert.Equal(company.Credit, g.gl.User.credit);
        Assert.False(g.gl.IsNewLicense || window.buttonTrustReward.gameObject.activeSelf);
        // A paid account with trust_reward at 10 and an in-app sum of 0 sets the flag again.
        company.InAppSum = 0;
        company.Paid = g.gl.User.paid_account = 1;
        company.TrustReward = g.gl.User.trust_reward = 10;
        Set(5, 0, 80);
        Assert.True(g.gl.IsNewLicense);
    }
}
