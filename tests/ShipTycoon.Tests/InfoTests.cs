using System.Collections.Generic;
using System.Linq;
using ServerState;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ServerShip = ServerState.Ship;
using Vectrosity;

// J17-J20: the rank window, alarms and notices, help, the world economy report and its graph, opened by the
// main screen's buttons.
public class InfoTests
{
    // A new player in GameMain; its company on the server.
    static Company Login(string nickname)
    {
        // Game.Start replaces any running server and picks a new data folder, so no account or
        // saved state carries over from another fact.
        Game.Start();
        // Register confirms the nickname and, once the play-mode view follows, runs SetUp with
        // that nickname as the company name; rank and alarm assertions rely on the company name
        // equalling the nickname.
        Game.Register(nickname);
        Game.RunUntil(() => g.game_main_vc != null, 120f); // the first request of a run may wait for the server's start
        // The server's company is matched by the user id the client now holds; Single throws if
        // there is none or more than one. Returning the live server object lets a fact change
        // value, ships and alarms in the world the server answers from.
        return Game.World.Companies.Single(c => c.UserID == g.gl.UserID);
    }

    // The rows a list shows (its row template aside).
    static T[] Rows<T>(ScrollViewController list) where T : ScrollViewUnit
    {
        // Only the scroll layer is searched, in hierarchy order, so index 0 is the top row as
        // shown.
        return list.rectTrScrollLayer.GetComponentsInChildren<T>();
    }

    /// <summary>
    /// Polled by RunUntil, so a window not yet open must give an empty array rather than throw.
    /// </summary>
    static string[] RankedNames()
    {
        if (g.rank_vc == null) return new string[0];
        // A row's name text may hold more than one line; only the first, the company name, is
        // kept.
        return Rows<RankListUnit>(g.rank_vc.scrollView).Select(r => r.textName.text.Split('\n')[0]).ToArray();
    }

    /// <summary>
    /// Value order is Ann 90M, me 60M, Bo 10M; traffic order is Bo 8,000K, Ann 1,000K, me 500K, so
    /// the two sorts must rank the same three companies differently.
    /// </summary>
    [Fact]
    public void RankWindowListsCompaniesByValueThenTrafficAndARowOpensAMailToIt()
    {
        Company me = Login("Rank Me");
        // Set after login but before the window opens, so the ranking it requests includes these
        // values.
        me.Value = 60000000;
        me.TotalVolume = 500000;
        Game.World.Companies.Add(new Company { UserIdx = 8, Nickname = "ann", CompanyName = "Ann Lines", Value = 90000000, TotalVolume = 1000000 });
        Game.World.Companies.Add(new Company { UserIdx = 9, Nickname = "bo", CompanyName = "Bo Freight", Value = 10000000, TotalVolume = 8000000, Star = 4 });

        g.game_main_vc.OnTouchUpperButton(0);
        Game.RunUntil(() => RankedNames().Length == 3);
        // Opening the rank window pauses game time; speed is read only after the rows have
        // arrived.
        Assert.Equal(0, GameTimer.GetGameSpeed());
        Assert.Equal(new[] { "Ann Lines", "Rank Me", "Bo Freight" }, RankedNames());
        Assert.Equal("2", g.rank_vc.textMyRank.text);
        // 60000000 is shown in thousands with grouping: 60,000K.
        Assert.Equal("60,000K", g.rank_vc.textMyValue.text);
        // The user count is the registered player plus the two added companies.
        Assert.EndsWith(": 3", g.rank_vc.textUserNumber.text);

        // Asserted without running a frame, so the re-sort happens inside OnChangeSortBy from data
        // already loaded.
        g.rank_vc.OnChangeSortBy(1);
        Assert.Equal(new[] { "Bo Freight", "Ann Lines", "Rank Me" }, RankedNames());
        Assert.Equal("3", g.rank_vc.textMyRank.text);
        RankListUnit first = Rows<RankListUnit>(g.rank_vc.scrollView)[0];
        // TotalVolume 8000000 shows as 8000000 / 1000 = 8,000K ton; Star 4 shows as the finish
        // count.
        Assert.Equal("8,000K ton", first.textTraffic.text);
        Assert.Equal("4", first.textFinish.text);

        // The top row after the traffic sort is Bo's; its mail view names the receiver as company
        // name then nickname in brackets.
        first.OnResendMail();
        Game.RunUntil(() => Game.View<SendMailVC>()?.textReceiver.text == "Bo Freight (bo)");
        Assert.Empty(Player.Errors);
    }

    /// <summary>
    /// Upper button 1 opens the alarm window; the helper returns once g.alarm_vc is set.
    /// </summary>
    static AlarmVC OpenAlarms()
    {
        g.game_main_vc.OnTouchUpperButton(1);
        Game.RunUntil(() => g.alarm_vc != null);
        return g.alarm_vc;
    }

    // A company with a contract not started for ten months (the client adds warning alarm 1), a contract
    // behind its shipments (warning 3), a ship; the server's alarms: contract 7 failed, the ship's service over;
    // a notice; more alarms of the server if given.
    static Company LoginWithAlarms(string nickname, params Alarm[] more)
    {
        Company me = Login(nickname);
        // Arg0 of the server alarms below refers to these indices: 7 is this contract's Idx, and 4
        // is the ship's.
        me.LongContracts.Add(new LongContract { Idx = 7, From = 1, To = 40, Item = 95, Status = 0, Period = 3, WeightYear = 12000, ContractTime = 2019030100 });
        me.LongContracts.Add(new LongContract { Idx = 9, From = 2, To = 41, Item = 64, Status = 1, Period = 3, WeightYear = 12000, StartTime = 2019050100, CurrentPeriod = 1 });
        // The ship's port list holds 40, the contract's destination, whose name appears in the
        // ship alarm's text.
        me.Ships.Add(new ServerShip { Idx = 4, Model = 2, Name = "Sea Lark", Status = 0, Port = new[] { 40, 40, -1, -1, -1 } });
        me.Alarms.Add(new Alarm { Idx = 11, Msg = 2, Arg0 = 7, Date = 2019120100 });
        me.Alarms.Add(new Alarm { Idx = 12, Msg = 7, Arg0 = 4, Date = 2019110100 });
        me.Alarms.AddRange(more);
        // Clearing first leaves exactly one notice, so the notice list has a single row.
        Game.World.Notices.Clear();
        Game.World.Notices.Add(new Notice { Title = "Welcome", Msg = "Fair winds", Date = 20191201093000 });
        // Restart keeps the data folder and server, so the client reloads the alarms and notice
        // added after login.
        Game.Restart();
        Game.RunUntil(() => g.game_main_vc != null);
        return me;
    }

    [Fact]
    public void AlarmWindowShowsANewNoticeFirstListsTheAlarmsAndDeletesOne()
    {
        // The oldest alarm's contract has gone from the company's list.
        Company me = LoginWithAlarms("Alarm Line", new Alarm { Idx = 14, Msg = 4, Arg0 = 8, Date = 2019080100 });

        // The new-notice mark is on before the window opens and off after, and the window opens on
        // the notice tab.
        Assert.True(g.game_main_vc.objNewAnnounce.activeSelf);
        AlarmVC alarms = OpenAlarms();
        Assert.False(g.game_main_vc.objNewAnnounce.activeSelf);
        Assert.True(alarms.imageNewNotice.gameObject.activeSelf);
        NoticeListUnit notice = Rows<NoticeListUnit>(alarms.scrollViewNotice).Single();
        Assert.Equal("Welcome", notice.textTitle.text);
        Assert.Equal("2019.12.01", notice.textDate.text);
        Assert.Empty(Rows<AlarmListUnit>(alarms.scrollViewAlarm));

        // Tab 0 is the alarm list; switching empties the notice list.
        alarms.OnTab(0);
        Assert.Empty(Rows<NoticeListUnit>(alarms.scrollViewNotice));
        AlarmListUnit[] rows = Rows<AlarmListUnit>(alarms.scrollViewAlarm);
        // Newest first: the client's two warnings of today (in either order), then the server's.
        Assert.Equal(new[] { "Contract not started", "Shipments behind" }, rows.Take(2).Select(r => r.textMessageTitle.text).Order());
        // Server alarms follow the two client warnings, newest Date first: Msg 2, then Msg 7, then
        // Msg 4.
        Assert.Equal("Contract failed: not started", rows[2].textMessageTitle.text);
        Assert.Equal("Service life over", rows[3].textMessageTitle.text);
        Assert.Equal("2019.12", rows[2].textDate.text);
        Assert.Equal(g.gl.PortInfo[40].name, rows[2].textPortTo.text);
        // Alarms without a contract to show (the ship's and the gone contract's) hide their detail
        // button.
        Assert.False(rows[3].buttonDetail.gameObject.activeSelf);
        Assert.Equal("Sea Lark at " + g.gl.PortInfo[40].name + ": service life is over.", rows[3].textShipName.text);
        Assert.Equal("Contract failed: not enough shipped", rows[4].textMessageTitle.text);
        Assert.Equal("", rows[4].textPortTo.text);
        Assert.False(rows[4].buttonDetail.gameObject.activeSelf);

        // The detail view is identified by contract 7's destination port name.
        rows[2].OnDetailUnit();
        Game.RunUntil(() => g.long_term_contract_detail_vc?.textToPort.text == g.gl.PortInfo[40].name);
        g.long_term_contract_detail_vc.OnClose();

        // Deleting first reaches the server, awaited via the world's alarm list, then the client
        // list shrinks from five rows to four.
        rows[2].OnDeleteUnit();
        Game.RunUntil(() => !me.Alarms.Any(a => a.Msg == 2));
        Game.RunUntil(() => Rows<AlarmListUnit>(alarms.scrollViewAlarm).Length == 4);
        // The row that showed the ship's alarm now shows the gone contract's.
        Assert.Equal("", Rows<AlarmListUnit>(alarms.scrollViewAlarm)[3].textShipName.text);
        Assert.Equal("", Rows<AlarmListUnit>(alarms.scrollViewAlarm)[3].textPortTo.text);
        alarms.OnClose();
        // The notice was seen on the first opening, so the second opening shows no new-notice
        // mark.
        Assert.False(OpenAlarms().imageNewNotice.gameObject.activeSelf);
        Assert.Empty(Player.Errors);
    }

    // Help 1 (opened by no window of the game yet) has the graph and a second paragraph below it.
    [Fact]
    public void HelpShowsTheTextOfItsIndexAndForHelp1TheGraphAndASecondParagraphBelowIt()
    {
        Login("Help Desk");
        g.game_main_vc.OnTouchBottomButton(0);
        Game.RunUntil(() => Game.View<LongTermContractListVC>() != null);
        // The contract list's help uses its own index, which has neither graph nor second
        // paragraph.
        Game.View<LongTermContractListVC>().OnHelp();
        Game.RunUntil(() => Game.View<HelpVC>()?.textTitle.text == "Help");
        HelpVC help = Game.View<HelpVC>();
        Assert.StartsWith("Your long-term contracts.", help.textMessage.text);
        Assert.Equal("", help.textMessage1.text);
        Assert.False(help.imageGraph.gameObject.activeSelf);
        help.OnClose();

        // LoadHelpVC reads HelpIdx, so setting it first opens help 1; the wait below needs a new
        // HelpVC instance, not the closed one.
        g.gl.HelpIdx = 1;
        g.game_mgr.LoadHelpVC();
        Game.RunUntil(() => Game.View<HelpVC>() != help && Game.View<HelpVC>()?.textTitle.text == "Help");
        help = Game.View<HelpVC>();
        Assert.Contains("up to 100 ships", help.textMessage.text);
        Assert.Equal("The graph shows how your company grows.", help.textMessage1.text);
        Assert.True(help.imageGraph.gameObject.activeSelf);
        // Layout traced from the measured text: graph top at -(height + 10), second paragraph at
        // -(height + graph height + 30), layer height = height + 200 + graph height + second
        // paragraph height.
        float height = help.textMessage.preferredHeight;
        Assert.Equal(-height - 10, help.imageGraph.rectTransform.localPosition.y, 3);
        Assert.Equal(-height - help.imageGraph.rectTransform.rect.height - 30, help.textMessage1.rectTransform.localPosition.y, 3);
        // Differing heights show the second paragraph is measured from its own text.
        Assert.NotEqual(height, help.textMessage1.preferredHeight);
        Assert.Equal(height + 200 + help.imageGraph.rectTransform.rect.height + help.textMessage1.preferredHeight, help.rectLayer.sizeDelta.y, 3);
        Assert.Empty(Player.Errors);
    }

    static VectorLine GraphLine(GraphManager graph)
    {
        // Single requires exactly one "graph point" line under the frame, so a second drawing must
        // not leave a stray line.
        return graph._RectGraphFrame.GetComponentsInChildren<VectorObject2D>().Single(o => o.name == "graph point").vectorLine;
    }

    // A region's graph: the y axis runs in steps of 0.1 from below the lowest value to above the highest, a
    // tick and label a step, the top one at the top of the frame; the newest value is the rightmost point.
    // A flat index (the world's) still plots.
    [Fact]
    public void ReportShowsTheWorldAndRegionalIndicesWithTrendsAndARegionOpensItsGraph()
    {
        Login("Report Co");
        g.game_main_vc.OnTouchBottomButton(2);
        Game.RunUntil(() => Game.View<ReportVC>()?.textTitle.text == "Report");
        ReportFrameWorldEconomy frame = Game.View<ReportVC>().frameWorldEconomy;
        Assert.Equal("World", frame.textWorldEconomyText.text);
        // Index texts and trend icons are pinned by the spriteChange slot each gets: world slot 1,
        // East Asia slot 2, region 2 slot 0.
        Assert.Equal("109", frame.textWorldEconomy.text);
        Assert.Same(frame.spriteChange[1], frame.imageWorldEconomy.sprite);
        ReportTextWorldEconomy east_asia = frame.textLocalEconomys[0];
        Assert.Equal("East Asia(EA)", east_asia.textLocalName.text);
        Assert.Equal("103", east_asia.textEconomy.text);
        Assert.Same(east_asia.spriteChange[2], east_asia.imageChange.sprite);
        Assert.Equal("Africa(AF)", frame.textLocalEconomys[6].textLocalName.text);
        Assert.Same(frame.textLocalEconomys[2].spriteChange[0], frame.textLocalEconomys[2].imageChange.sprite);

        // Index 1 is East Asia (index 0 is the world); the graph title drops the "(EA)" suffix.
        frame.OnEconomyGraph(1);
        WorldEconomyGraphVC graph = Game.View<WorldEconomyGraphVC>();
        Assert.Equal("East Asia", graph.textTitle.text);
        Rect rect = graph.graphManager._RectGraphFrame.rect;
        Text[] labels = graph.graphManager.textYGrid;
        // Five labels in steps of 0.1 make the axis span 0.4, from 0.7 at the bottom to 1.1 at the
        // top of the frame.
        Assert.Equal(new[] { "0.7", "0.8", "0.9", "1.0", "1.1" }, labels.Select(t => t.text));
        Assert.Equal(rect.height, labels[4].rectTransform.anchoredPosition.y, 3);
        List<Vector2> points = GraphLine(graph.graphManager).points2;
        Assert.Equal(LineType.Continuous, GraphLine(graph.graphManager).lineType);
        Assert.Equal(40, points.Count);
        Assert.All(points, p => Assert.InRange(p.y, 0f, rect.height));
        Assert.Equal(rect.width, points[39].x, 3);
        // Worked: a newest value of 1.033 sits at (1.033 - 0.7) / 0.4 = 0.8325 of the height, at x
        // = rect.width.
        Assert.Equal((1.033f - 0.7f) / 0.4f * rect.height, points[39].y, 2);
        graph.OnClose();

        // The world index is flat, so the axis is just 1.0 to 1.1 and every point lies at (1.09 -
        // 1.0) / 0.1 = 0.9 of the height, matching the world text 109.
        frame.OnEconomyGraph(0);
        Game.RunUntil(() => Game.View<WorldEconomyGraphVC>() != graph);
        graph = Game.View<WorldEconomyGraphVC>();
        Assert.Equal(new[] { "1.0", "1.1" }, graph.graphManager.textYGrid.Select(t => t.text));
        Assert.All(GraphLine(graph.graphManager).points2, p => Assert.Equal(0.9f * rect.height, p.y, 3));
        Assert.Empty(Player.Errors);
    }

    // J26: after a month end the income and expense page shows the month that ended as last month, the one before
    // it, and this month from nothing; the value and volume graphs plot the last twelve month ends, the newest
    // rightmost, each point at its value on the rounded axis (here 0 to 100M and 0 to 5M; a history of 250 to 1240
    // takes steps of 500 from 0, as steps of 200 from 200 would end below it).
    [Fact]
    public void AfterAMonthEndTheReportShowsTheMonthsIncomeAndExpensesAndGraphsTheValueAndVolumeHistory()
    {
        Company me = Login("Books Co");
        me.Ports.Add(new UserPort { Port = me.MainPort, Branch = 1 });
        me.Statement[0][0] = 2500000;
        // BranchOperationCost is added so that after the month end the newest value point is 60M,
        // 0.6 of the 100M axis.
        me.Value = 60000000 + Game.World.C("BranchOperationCost");
        me.TotalVolume = 3000000;
        g.gl.User.freight_income[0] = 2500000;
        g.gl.User.freight_income[1] = 1000000;
        // value_history 1..11 hold 55M down to 5M; with the newest 60M, point i is at (5 + 5i)/100
        // of the height, oldest leftmost.
        for (int i = 1; i <= 11; i++) g.gl.User.value_history[i] = (60 - 5 * i) * 1000000L;
        Game.RunUntil(() => Game.View<CreditBonusVC>() != null);
        Game.View<CreditBonusVC>().OnClose();
        Game.RunUntil(() => Game.View<DailyBonusVC>() != null);
        Game.View<DailyBonusVC>().OnClose();
        // Time is set just before a month end; running until operation_exp[1] is non-zero shows
        // the month shift happened, then time is paused again.
        g.gl.CurrentTime = 2020013190;
        g.game_timer.OnPlayPause();
        Game.RunUntil(() => g.gl.User.operation_exp[1] != 0, 10f);
        g.game_timer.OnPlayPause();

        g.game_main_vc.OnTouchBottomButton(2);
        Game.RunUntil(() => Game.View<ReportVC>()?.textTitle.text == "Report");
        ReportVC report = Game.View<ReportVC>();
        ReportFrameIncomeExp books = report.frameIncomeExp;
        Assert.True(books.gameObject.activeSelf);
        Assert.Equal("Freight income", books.textItems[0].text);
        // The shift moves 2,500,000 to last month and 1,000,000 to the month before, and this
        // month restarts at $0.
        Assert.Equal(new[] { "$0", "$2,500,000", "$1,000,000" }, new[] { books.textThisMonth[0].text, books.textLastMonth[0].text, books.textMonthBefore[0].text });
        Assert.Equal("$100,000", books.textLastMonth[3].text);
        Assert.Equal("", books.textMonthBefore[14].text);

        report.OnTab(1);
        // One frame after switching tabs lets the graph frame build its lines before reading them.
        Player.Frame();
        Assert.False(books.gameObject.activeSelf);
        GraphManager value = report.frameGraph.graphValue;
        Rect rect = value._RectGraphFrame.rect;
        // Label 5 is the top of six: 0 to 100M in steps of 20M.
        Assert.Equal("100,000K", value.textYGrid[5].text);
        List<Vector2> points = GraphLine(value).points2;
        Assert.Equal(LineType.Continuous, GraphLine(value).lineType);
        Assert.Equal(12, points.Count);
        for (int i = 0; i < 12; i++) Assert.Equal((5 + 5 * i) / 100f * rect.height, points[i].y, 2);
        Assert.Equal(rect.width, points[11].x, 3);
        points = GraphLine(report.frameGraph.graphVolume).points2;
        // Volume 3,000,000 on a 0 to 5M axis gives 0.6; the month before has no history, so it
        // plots at 0.
        Assert.Equal(0.6f * rect.height, points[11].y, 2);
        Assert.Equal(0f, points[10].y);

        report.OnClose();
        // History 12 is 250 + 90 * 11 = 1240, the leftmost point, at 1240 / 2500 = 0.496 of the
        // height.
        for (int i = 1; i <= 12; i++) g.gl.User.volume_history[i] = 250 + 90 * (i - 1);
        g.game_main_vc.OnTouchBottomButton(2);
        Game.RunUntil(() => Game.View<ReportVC>() != report && Game.View<ReportVC>()?.textTitle.text == "Report");
        Game.View<ReportVC>().OnTab(1);
        Player.Frame();
        GraphManager volume = Game.View<ReportVC>().frameGraph.graphVolume;
        Assert.Equal(new[] { "0", "2,500" }, new[] { volume.textYGrid[0].text, volume.textYGrid[5].text });
        Assert.Equal(1240 / 2500f * rect.height, GraphLine(volume).points2[0].y, 2);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void RankingSendsTheTop100OfEachListWithTheOwnRankAndUserCountBeyondThem()
    {
        Company me = Login("Small Fry");
        me.Value = 1;
        // Values 1,000,000 + i put Co 119 first and Co 20 hundredth; the player's value 1 ranks
        // 121st of 121, beyond the list.
        for (int i = 0; i < 120; i++)
            Game.World.Companies.Add(new Company { UserIdx = 100 + i, Nickname = "n" + i, CompanyName = "Co " + i, Value = 1000000 + i, TotalVolume = 1000 * (i % 7) });

        g.game_main_vc.OnTouchUpperButton(0);
        Game.RunUntil(() => RankedNames().Length == 100);
        Assert.Equal("Co 119", RankedNames()[0]);
        Assert.Equal("Co 20", RankedNames()[99]);
        Assert.Equal("121", g.rank_vc.textMyRank.text);
        Assert.EndsWith(": 121", g.rank_vc.textUserNumber.text);

        g.rank_vc.OnChangeSortBy(1);
        // Traffic text is parsed up to its 'K'; the highest is 1000 * 6 = 6K.
        long[] traffic = Rows<RankListUnit>(g.rank_vc.scrollView).Select(r => long.Parse(r.textTraffic.text.Split('K')[0])).ToArray();
        Assert.Equal(traffic.OrderByDescending(t => t), traffic);
        Assert.Equal("6", traffic[0].ToString());
        // i % 7 is zero for 18 of the 120 companies, so 102 have traffic above zero and the player
        // ranks 103rd.
        Assert.Equal("103", g.rank_vc.textMyRank.text);
    }

    // After the company's game end the server sends the value list alone; the window hides its tabs and stays.
    [Fact]
    public void AfterTheGameEndTheRankWindowShowsTheValueListWithoutTabs()
    {
        Company me = Login("Last Call");
        Game.World.Companies.Add(new Company { UserIdx = 8, Nickname = "ann", CompanyName = "Ann Lines", Value = 90000000, TotalVolume = 9000000 });
        me.GameEnd = true;
        // Restart lets the client load the game-end flag set on the server.
        Game.Restart();
        Game.RunUntil(() => g.game_main_vc != null);

        g.game_main_vc.OnTouchUpperButton(0);
        Game.RunUntil(() => RankedNames().Length == 2);
        Assert.True(g.rank_vc.gameObject.activeInHierarchy);
        Assert.False(g.rank_vc.textButtonTraffic.gameObject.activeInHierarchy);
        // Only the value list was sent, so asking for traffic order keeps the value order.
        g.rank_vc.OnChangeSortBy(1);
        Assert.Equal(new[] { "Ann Lines", "Last Call" }, RankedNames());
        Assert.EndsWith(": 2", g.rank_vc.textUserNumber.text);
        Assert.Empty(Player.Errors);
    }

    // Warnings 1 and 3 are the client's own: deleting them sends nothing, so the server's alarm of kind 1
    // stays; deleting another alarm deletes it on the server too.
    [Fact]
    public void DeletingTheClientsOwnWarnings1And3StaysOnTheClient()
    {
        Company me = LoginWithAlarms("Warned Line", new Alarm { Idx = 13, Msg = 1, Arg0 = 7, Date = 2019100100 });
        AlarmVC alarms = OpenAlarms();
        alarms.OnTab(0);
        string[] own = { "Contract not started", "Shipments behind" };
        // Five rows, three deletions: the two client warnings and the server's kind-1 alarm, which
        // shows the same title; each waits for the list to shrink by one.
        for (int n = 5; n > 2; n--)
        {
            Rows<AlarmListUnit>(alarms.scrollViewAlarm).First(r => own.Contains(r.textMessageTitle.text)).OnDeleteUnit();
            Game.RunUntil(() => Rows<AlarmListUnit>(alarms.scrollViewAlarm).Length == n - 1);
        }
        Rows<AlarmListUnit>(alarms.scrollViewAlarm).Single(r => r.textMessageTitle.text == "Contract failed: not started").OnDeleteUnit();
        Game.RunUntil(() => !me.Alarms.Any(a => a.Msg == 2));
        Assert.Contains(me.Alarms, a => a.Msg == 1);
        // Only the ship's kind-7 alarm is left in the client's list.
        Assert.Equal(new[] { 7 }, g.gl.Alarm.Select(a => a.msg_index));
    }
}
