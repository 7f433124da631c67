using System.Linq;
using ServerState;
using UnityEngine;
using Xunit;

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
}
