using System;
using System.Collections.Generic;
using System.Linq;
using ServerState;

// Stand-in of the game's server: the rank window's ranking and the alarm window's delete.
public static partial class GameServer
{
    // CurrentTime, UserID, Passwd: own value, traffic, rank by each, star points and total tons; the companies
    // ranked by value and, before the company's game end, by traffic (at most 100 each); the number of users.
    static string GetRank(World w, Company c, string[] f)
    {
        List<object> lists = new List<object> { RankList(w, x => x.Value) };
        if (!c.GameEnd) lists.Add(RankList(w, x => x.TotalVolume));
        return J(c.Value, c.TotalVolume, w.Rank(c, x => x.Value), w.Rank(c, x => x.TotalVolume), c.Star, c.TotalTons,
            lists, w.Companies.Count, "get_rank_ok");
    }

    static object[] RankList(World w, Func<Company, long> by)
    {
        List<Company> top = w.Companies.OrderByDescending(by).Take(100).ToList();
        return new object[] { top.Count, top.Select(x => new object[] { x.UserIdx, x.Nickname, x.CompanyName, x.Value, x.Ships.Count,
            x.TotalVolume, x.Star, x.TotalTons }) };
    }

    // RequestID, msg_index, arg0, CurrentTime, UserID, Passwd: the company's alarms of that kind about that contract or ship.
    static string DeleteAlarm(World w, Company c, string[] f)
    {
        c.Alarms.RemoveAll(a => a.Msg == int.Parse(f[1]) && a.Arg0 == int.Parse(f[2]));
        return "delete_alarm_ok";
    }
}

namespace ServerState
{
    public partial class Company
    {
        public long TotalTons { get { return Ships.Sum(s => (long)s.Dwt); } }
    }
}
