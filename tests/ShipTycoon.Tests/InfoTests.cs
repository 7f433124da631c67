using System.Linq;
using ServerState;
using UnityEngine;
using Xunit;
using ServerShip = ServerState.Ship;

// J17-J20: the rank window, alarms and notices, help, the world economy report and its graph.
public class InfoTests
{
    // A new player in GameMain; its company on the server.
    static Company Login(string nickname)
    {
        Game.Start();
        Game.Register(nickname);
        Game.RunUntilScene("GameMain");
        Game.RunUntil(() => g.game_timer != null);
        return Game.World.Companies.Single(c => c.UserID == g.gl.UserID);
    }

    // What GameMainVC's upper buttons do to open a window.
    static GameObject Open(string path)
    {
        GameObject obj = Object.Instantiate(Resources.Load<GameObject>(path));
        g.game_mgr.AddSubviewId(obj.GetInstanceID());
        g.game_timer.StopTimer(0);
        return obj;
    }

    // The rows a list shows (its row template aside).
    static T[] Rows<T>(ScrollViewController list) where T : ScrollViewUnit
    {
        return list.rectTrScrollLayer.GetComponentsInChildren<T>();
    }

    static string[] RankedNames()
    {
        if (g.rank_vc == null) return new string[0];
        return Rows<RankListUnit>(g.rank_vc.scrollView).Select(r => r.textName.text.Split('\n')[0]).ToArray();
    }

    [Fact]
    public void RankWindowListsCompaniesByValueThenTrafficAndARowOpensAMailToIt()
    {
        Company me = Login("Rank Me");
        me.Value = 60000000;
        me.TotalVolume = 500000;
        Game.World.Companies.Add(new Company { UserIdx = 8, Nickname = "ann", CompanyName = "Ann Lines", Value = 90000000, TotalVolume = 1000000 });
        Game.World.Companies.Add(new Company { UserIdx = 9, Nickname = "bo", CompanyName = "Bo Freight", Value = 10000000, TotalVolume = 8000000, Star = 4 });

        Open("Subview/GameMain/RankVC");
        Game.RunUntil(() => RankedNames().Length == 3);
        Assert.Equal(new[] { "Ann Lines", "Rank Me", "Bo Freight" }, RankedNames());
        Assert.Equal("2", g.rank_vc.textMyRank.text);
        Assert.Equal("60,000K", g.rank_vc.textMyValue.text);
        Assert.EndsWith(": 3", g.rank_vc.textUserNumber.text);

        g.rank_vc.OnChangeSortBy(1);
        Assert.Equal(new[] { "Bo Freight", "Ann Lines", "Rank Me" }, RankedNames());
        Assert.Equal("3", g.rank_vc.textMyRank.text);
        RankListUnit first = Rows<RankListUnit>(g.rank_vc.scrollView)[0];
        Assert.Equal("8,000K ton", first.textTraffic.text);
        Assert.Equal("4", first.textFinish.text);

        first.OnResendMail();
        Game.RunUntil(() => Game.View<SendMailVC>()?.textReceiver.text == "Bo Freight (bo)");
        Assert.Empty(Player.Errors);
    }

    // What GameMainVC's alarm button does before it opens the window.
    static AlarmVC OpenAlarms()
    {
        PlayerPrefs.SetInt("CHECK_ALARM_DATE", g.gl.CurrentTime);
        g.gl.IsNewAlarm = false;
        g.gl.IsNewNotice = false;
        Open("Subview/GameMain/AlarmVC");
        Game.RunUntil(() => g.alarm_vc != null);
        return g.alarm_vc;
    }

    // A company with a contract not started for ten months (the client adds warning alarm 1), a contract
    // behind its shipments (warning 3), a ship; the server's alarms: contract 7 failed, the ship's service over;
    // a notice.
    static Company LoginWithAlarms(string nickname)
    {
        Company me = Login(nickname);
        me.LongContracts.Add(new LongContract { Idx = 7, From = 1, To = 40, Item = 95, Status = 0, Period = 3, WeightYear = 12000, ContractTime = 2019030100 });
        me.LongContracts.Add(new LongContract { Idx = 9, From = 2, To = 41, Item = 64, Status = 1, Period = 3, WeightYear = 12000, StartTime = 2019050100, CurrentPeriod = 1 });
        me.Ships.Add(new ServerShip { Idx = 4, Model = 2, Name = "Sea Lark", Status = 0, Port = new[] { 40, 40, -1, -1, -1 } });
        me.Alarms.Add(new Alarm { Idx = 11, Msg = 2, Arg0 = 7, Date = 2019120100 });
        me.Alarms.Add(new Alarm { Idx = 12, Msg = 7, Arg0 = 4, Date = 2019110100 });
        Game.World.Notices.Add(new Notice { Title = "Welcome", Msg = "Fair winds", Date = 20191201093000 });
        Game.Restart();
        Game.RunUntilScene("GameMain");
        Game.RunUntil(() => g.game_timer != null);
        return me;
    }

    [Fact]
    public void AlarmWindowShowsANewNoticeFirstListsTheAlarmsAndDeletesOne()
    {
        Company me = LoginWithAlarms("Alarm Line");

        AlarmVC alarms = OpenAlarms();
        Assert.True(alarms.imageNewNotice.gameObject.activeSelf);
        NoticeListUnit notice = Rows<NoticeListUnit>(alarms.scrollViewNotice).Single();
        Assert.Equal("Welcome", notice.textTitle.text);
        Assert.Equal("2019.12.01", notice.textDate.text);

        alarms.OnTab(0);
        AlarmListUnit[] rows = Rows<AlarmListUnit>(alarms.scrollViewAlarm);
        // Newest first: the client's two warnings of today (in either order), then the server's.
        Assert.Equal(new[] { "Contract not started", "Shipments behind" }, rows.Take(2).Select(r => r.textMessageTitle.text).Order());
        Assert.Equal("Contract failed: not started", rows[2].textMessageTitle.text);
        Assert.Equal("Service life over", rows[3].textMessageTitle.text);
        Assert.Equal("2019.12", rows[2].textDate.text);
        Assert.Equal(g.gl.PortInfo[40].name, rows[2].textPortTo.text);
        Assert.False(rows[3].buttonDetail.gameObject.activeSelf);
        Assert.Equal("Sea Lark at " + g.gl.PortInfo[40].name + ": service life is over.", rows[3].textShipName.text);

        rows[2].OnDeleteUnit();
        Game.RunUntil(() => !me.Alarms.Any(a => a.Msg == 2));
        Game.RunUntil(() => Rows<AlarmListUnit>(alarms.scrollViewAlarm).Length == 3);
        alarms.OnClose();
        Assert.False(OpenAlarms().imageNewNotice.gameObject.activeSelf);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void HelpShowsTheTextOfItsIndexAndForHelp1TheGraphAndASecondParagraphBelowIt()
    {
        Login("Help Desk");
        g.gl.HelpIdx = 1;
        g.game_mgr.LoadHelpVC();
        Game.RunUntil(() => Game.View<HelpVC>()?.textTitle.text == "Help");
        HelpVC help = Game.View<HelpVC>();
        Assert.Contains("up to 100 ships", help.textMessage.text);
        Assert.Equal("The graph shows how your company grows.", help.textMessage1.text);
        Assert.True(help.imageGraph.gameObject.activeSelf);
        float height = help.textMessage.preferredHeight;
        Assert.Equal(-height - 10, help.imageGraph.rectTransform.localPosition.y, 3);
        Assert.Equal(-height - help.imageGraph.rectTransform.rect.height - 30, help.textMessage1.rectTransform.localPosition.y, 3);
        help.OnClose();

        g.gl.HelpIdx = 5;
        g.game_mgr.LoadHelpVC(3);
        Game.RunUntil(() => Game.View<HelpVC>() != help && Game.View<HelpVC>()?.textTitle.text == "Help");
        help = Game.View<HelpVC>();
        Assert.StartsWith("Your long-term contracts.", help.textMessage.text);
        Assert.Equal("", help.textMessage1.text);
        Assert.False(help.imageGraph.gameObject.activeSelf);
        Assert.Equal(3, help.GetComponent<Canvas>().sortingOrder);
        Assert.Empty(Player.Errors);
    }
}
