using System;
using System.Collections.Generic;
using System.Linq;
using ServerState;

// Stand-in of the game's server: the main screen and the clock (server time, play time, the month end,
// the mail and version poll, leaving the channel, the regular-route sync before the shipyard, the licences).
public static partial class GameServer
{
    // UserID, Passwd
    static string GetServerTime(World w, Company c, string[] f)
    {
        return J(World.Stamp(w.Settings.Clock()), w.ProceedTime, "get_server_time_ok");
    }

    // CurrentTime, UserID, Passwd: the game time the player reached.
    static string UpdatePlayTime(World w, Company c, string[] f)
    {
        c.Time = int.Parse(f[0]);
        return "update_play_time_ok";
    }

    // RequestID, CurrentTime, UserID, Passwd: the company's tutorial is over.
    static string UpdateTutorialDone(World w, Company c, string[] f)
    {
        c.TutorialDone = true;
        return "update_tutorial_done_ok";
    }

    // RequestID, CurrentTime, UserID, Passwd: the month that just ended is settled. Each delivered ship costs
    // its daily cost for every day of that month, each branch and port facility its monthly cost; the
    // statement lines roll over ([1] -> [2], the month's sums to [1]) as do the value and volume histories.
    // Not replayed here: the regular-route voyages that the client runs alone (no request), so their fares, fuel
    // and docking costs and the long contracts' progress and penalties stay out of the month's cash.
    static string UpdateCompanyData(World w, Company c, string[] f)
    {
        c.Time = int.Parse(f[1]);
        DateTime month = new DateTime(c.Time / 1000000, c.Time / 10000 % 100, 1);
        DateTime ended = month.AddMonths(-1);
        int days = DateTime.DaysInMonth(ended.Year, ended.Month);
        long operation = c.Ships.Where(s => s.Status >= 0).Sum(s => (long)w.Models[s.Model].DailyCost * days)
            + c.Ports.Sum(p => p.Branch * w.C("BranchOperationCost") + (p.Workshop > 0 ? w.C("MonthlyWorkshopOperationCost") : 0)
                + (p.FuelTank > 0 ? w.C("MonthlyFuelTankOperationCost") : 0));
        c.Statement[3][0] += operation;
        c.Cash -= operation;
        c.Value -= operation;
        foreach (long[] line in c.Statement) { line[2] = line[1]; line[1] = line[0]; line[0] = 0; }
        Array.Copy(c.ValueHistory, 1, c.ValueHistory, 2, c.ValueHistory.Length - 2);
        Array.Copy(c.VolumeHistory, 1, c.VolumeHistory, 2, c.VolumeHistory.Length - 2);
        c.ValueHistory[1] = c.Value;
        c.VolumeHistory[1] = c.TotalVolume;

        // The ended month's news: ports that open and ship models that come on sale in it, and the stored news dated
        // in it that the last load did not send.
        int first = ended.Year * 10000 + ended.Month * 100 + 1, last = first + days - 1;
        foreach (Port p in w.Ports.Where(p => p.Exist >= first && p.Exist <= last))
            AddNews(w, 1, p.Id, p.Exist);
        foreach (Model m in w.Models.Where(m => m.Release >= first && m.Release <= last))
            AddNews(w, 6, m.Id, m.Release);
        List<News> news = w.News.Skip(c.NewsSeen).Where(n => n.Date >= first && n.Date <= last).ToList();
        List<UserNews> user_news = w.UserNews.Skip(c.UserNewsSeen).Where(n => n.Company != c.CompanyName).TakeLast(10).ToList();
        c.UserNewsSeen = w.UserNews.Count;

        return J(w.ProceedTime, 1, c.Cash, c.Value, c.Statement.Select(line => line[1]), c.ValueHistory[1], c.VolumeHistory[1],
            c.Ports.Count, c.Ports.Select(p => new object[] { p.Port, p.WorkshopSave[1], p.FuelTankSave[1], p.TrailerIncome[1], p.WarehouseIncome[1] }),
            w.Ports.Select(p => FuelPrice(p, c.Time)), news.Count, news.Select(n => new object[] { n.Msg, n.Arg1, n.Arg2, n.Arg3, n.Arg4, n.Date }),
            user_news.Count, user_news.Select(n => n.Fields()), "update_company_data_ok");
    }

    static void AddNews(World w, int msg, int arg, int date)
    {
        if (!w.News.Any(n => n.Msg == msg && n.Arg1 == arg && n.Date == date))
            w.News.Add(new News { Msg = msg, Arg1 = arg, Date = date });
    }

    // A port's fuel price for a game month: its seed price, up or down by at most 5 % from month to month.
    static int FuelPrice(Port p, int time)
    {
        int months = (time / 1000000) * 12 + time / 10000 % 100;
        return p.Fuel[0] + p.Fuel[0] * ((p.Id * 7 + months * 13) % 11 - 5) / 100;
    }

    // RequestID, CurrentTime, UserID, Passwd: new mail, the published version and the next maintenance.
    static string CheckMessage(World w, Company c, string[] f)
    {
        return J(World.Stamp(w.Settings.Clock()), w.ProceedTime, c.NewMail, w.Settings.Version, w.Settings.MaintenanceTime, "check_message_ok");
    }

    // type, UserID, Passwd: the company leaves the channel; its account and social link go with it.
    static string RemoveUserinfoInChannel(World w, Company c, string[] f)
    {
        w.Companies.Remove(c);
        foreach (string key in w.Social.Where(x => x.Value == c.UserID).Select(x => x.Key).ToList()) w.Social.Remove(key);
        return "remove_userinfo_in_channel_ok";
    }

    // type (0 the next licence, 1 the trust reward), UserID, Passwd: each only when earned, as the client's
    // GameTimer.CheckNewLicense reads LicenseValue: licence 1 leads on by trust, the others by experience, and
    // the trust reward (once: its last digit) needs LicenseValue[5] trust and a paid account or 3 in-app purchases.
    static string GetLicense(World w, Company c, string[] f)
    {
        long[] need = w.Const["LicenseValue"];
        if (f[0] == "0")
        {
            if (c.License >= 5 || (c.License == 1 ? c.Trust : c.Experience) < need[c.License]) return "license_not_earned";
            c.License++;
            w.UserNews.Add(new UserNews { Company = c.CompanyName, NewsIdx = c.License == 2 ? 5 : 4, Arg0 = c.License });
        }
        else
        {
            if (c.TrustReward % 10 != 0 || c.Trust < need[5] || c.Paid != 1 && c.InAppSum < 3) return "trust_reward_not_earned";
            c.TrustReward++;
            c.Credit += (int)w.C("TrustRewardcredit");
        }
        return J(c.License, c.TrustReward, c.Credit, "get_license_ok");
    }

    // RequestID, CurrentTime, UserID, Passwd: the game time is kept before the player goes to the shipyard.
    static string UpdateRegularOperation(World w, Company c, string[] f)
    {
        c.Time = int.Parse(f[1]);
        return "update_regular_operation_ok";
    }
}

namespace ServerState
{
    public partial class Company
    {
        public int UserNewsSeen; // the other companies' news sent up to here
        public int NewsSeen;     // the news sent at the last load
    }
}
