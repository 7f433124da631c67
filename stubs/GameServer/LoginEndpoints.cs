using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ServerState;

// Stand-in of the game's server: the login and account endpoints, and the five-step load in the exact
// field order of the client's parser (Login.LoadUserData).
public static partial class GameServer
{
    // 1, SocialID, UserID, Passwd
    static string CheckAccount(World w, Company c, string[] f)
    {
        c = w.Find(f[2], f[3]);
        if (w.Social.TryGetValue(f[1], out string linked)) return c != null && c.UserID == linked ? "check_account_ok" : J(linked, "exist_social_id");
        return c != null ? "empty_social" : "no_userid";
    }

    // The linked account passes to this device, which keeps its own password: the other device is logged out.
    static string CopySocialAccount(World w, Company c, string[] f)
    {
        if (!w.Social.TryGetValue(f[1], out string linked)) return "empty_social";
        c = w.Companies.First(x => x.UserID == linked);
        c.Passwd = f[3];
        return J(c.UserID, "copy_social_account_ok");
    }

    static string RegisterSocial(World w, Company c, string[] f)
    {
        foreach (string key in w.Social.Where(x => x.Value == c.UserID).Select(x => x.Key).ToList()) w.Social.Remove(key);
        w.Social[f[1]] = c.UserID;
        return "register_social_ok";
    }

    // nickname: a new account, with no ships; its play mode, company name and main port come from the setup steps below.
    static string RegisterNickname(World w, Company c, string[] f)
    {
        if (w.Companies.Any(x => x.Nickname == f[0])) return "exist_nickname";
        c = new Company { UserIdx = w.Companies.Count + 1, UserID = w.NewID(), Passwd = w.NewID(), Nickname = f[0],
            Cash = w.C("START_CASH"), Value = w.C("START_CASH"), Credit = (int)w.C("START_CREDIT"), Time = (int)w.C("START_TIME"),
            Colors = w.Const["SHIP_COLOR"].Select(x => (int)x).ToArray() };
        c.TutorialDone = !w.Settings.Tutorial;
        w.Companies.Add(c);
        c.PreRank = w.Rank(c, x => x.Value);
        return J(c.UserID, c.Passwd, "register_nickname_ok");
    }

    // The account's setup stage: new, play mode chosen, company named, headquarters chosen (ready to play).
    static readonly string[] login_forms = { "login_ok", "login_ok_ch", "login_ok_ch_co", "login_ok_ch_hq" };

    // DeveloperLogin, 3, UserID, Passwd; the client reads field 1: paid_account for a new account, else PlayMode.
    static string CheckLogin(World w, Company c, string[] f)
    {
        c = w.Find(f[2], f[3]);
        return c == null ? J(0, "no_userid") : J(c.UserIdx, c.Stage == 0 ? c.Paid : c.PlayMode, login_forms[c.Stage]);
    }

    // PlayMode, UserID, Passwd
    static string SelectPlayMode(World w, Company c, string[] f)
    {
        c.PlayMode = int.Parse(f[0]);
        c.Stage = 1;
        return "select_play_mode_ok";
    }

    // company name, UserID, Passwd
    static string RegisterCompanyName(World w, Company c, string[] f)
    {
        c.CompanyName = f[0];
        c.Stage = 2;
        return "register_company_name_ok";
    }

    // The open ports, each with the number of companies whose headquarters are there.
    static string LoadPortUserNum(World w, Company c, string[] f)
    {
        List<Port> open_ports = w.Ports.Where(p => w.Exist(p, c) == 1).ToList();
        return J(open_ports.Count, open_ports.Select(p => new object[] { p.Id, w.Companies.Count(x => x.Stage == 3 && x.MainPort == p.Id) }), "load_port_user_num_ok");
    }

    // port, UserID, Passwd: the company's main port.
    static string RegisterHeadquarter(World w, Company c, string[] f)
    {
        c.MainPort = int.Parse(f[0]);
        c.Stage = 3;
        return "register_headquarter_ok";
    }

    // The world went on while the player was away: real time since the last request, in game days, up to the proceed time.
    static string UpdateUserData(World w, Company c, string[] f)
    {
        long ticks = c.Seen == default ? 0 : (long)((w.Settings.Clock() - c.Seen).TotalSeconds / w.Settings.SecondsPerGameDay * 100);
        ticks = Math.Max(0, Math.Min(ticks, World.Ticks(w.ProceedTime) - World.Ticks(c.Time)));
        c.Time = World.GameTime(World.Ticks(c.Time) + ticks);
        return J((ticks / 100f).ToString("0.0#", CultureInfo.InvariantCulture), "update_user_data_ok");
    }

    static readonly int[] statement_from = { 0, 1, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0 };

    static string LoadUserData1(World w, Company c, string[] f)
    {
        DateTime now = w.Settings.Clock();
        if (w.ChannelEnd > 0 && World.Stamp(now) >= w.ChannelEnd) c.GameEnd = true; // the channel is over, and every game in it
        // The first load of a real day brings the login bonus and a daily bonus of type 1 (credit).
        int login_bonus = c.BonusDay == now.Date ? 0 : 1;
        if (login_bonus == 1) { c.BonusDay = now.Date; c.Credit += (int)(w.C("LoginBonusCredit") + w.C("DAILY_BONUS_CREDIT")); }
        List<long> statement = new List<long>();
        for (int k = 0; k < 15; k++) statement.AddRange(c.Statement[k].Skip(statement_from[k]).Take(k < 11 ? 3 : 2));
        return J(c.TutorialDone ? 1 : 0, w.Social.ContainsValue(c.UserID) ? 1 : 0, c.Star, World.Stamp(now), 1, 0, w.ProceedTime, w.ChannelEnd / 100,
            c.UserIdx, c.Nickname, c.CompanyName, c.Cash, c.Value, c.Credit, c.MainPort, c.TotalVolume, c.TotalDistance, c.Colors,
            c.Time, c.Experience, c.Trust, c.License, c.TrustReward, c.BidBlockTime, c.Coupons, statement,
            c.NewMail, c.ValueHistory, c.VolumeHistory, login_bonus, login_bonus, login_bonus * w.C("DAILY_BONUS_CREDIT"), w.Rank(c, x => x.Value), c.PreRank,
            c.GameEnd ? new object[] { 1, c.GameEndRewardCredit, c.GameEndStarPoint } : new object[] { 0 },
            c.PlayMode, c.Paid, c.InAppSum, "load_ok");
    }

    // RoutePointsVersion, UserID, Passwd: route geometry (a straight line per port pair i < j) only when the client's version differs.
    static string LoadUserData2(World w, Company c, string[] f)
    {
        List<object> routes = new List<object> { w.C("ROUTE_VERSION") };
        if (f[0] != w.C("ROUTE_VERSION").ToString())
        {
            List<object> points = new List<object>(), distances = new List<object>();
            for (int i = 0; i < 89; i++)
                for (int j = i + 1; j < 90; j++)
                {
                    points.Add(new object[] { i, j, w.Ports[i].X, w.Ports[i].Z, i, j, w.Ports[j].X, w.Ports[j].Z });
                    distances.Add(new object[] { i, j, w.Distance[i, j] });
                }
            routes.AddRange(new object[] { points.Count * 2, points, distances.Count, distances });
        }
        c.LongContracts.ForEach(x => x.End(c.Time));
        return J(routes, c.Bids.Count, c.Bids.Select(x => x.Fields()), c.LongContracts.Count, c.LongContracts.Select(x => x.Fields()), "load_ok");
    }

    // Ship models (unreleased ones are not sent), the company's ships, then SpaceUserShipNum (0: src never fills that list).
    static string LoadUserData3(World w, Company c, string[] f)
    {
        List<Model> models = w.Models.Where(m => m.Release > 0).ToList();
        return J(models.Count, models.Select(m => m.Fields()), c.Ships.Count, c.Ships.Select(s => s.Fields()), 0, "load_ok");
    }

    static string LoadUserData4(World w, Company c, string[] f)
    {
        return J(90, w.Ports.Select(p => new object[] { p.Id, w.Exist(p, c), p.Value, p.Pier }),
            90, w.Ports.Select(p => new object[] { p.Id, p.Region, p.Business, p.TrailerPrice, p.WarehousePrice, p.Export }),
            w.Ports.Select(p => new object[] { p.Id, p.Fuel }),
            c.Ports.Count, c.Ports.Select(x => x.Fields()), w.Regions.Length, w.Regions.Select(r => r.Fields()), "load_ok");
    }

    static readonly string[] credits = { "BuyPortCredit", "CancelOrderShipCredit", "BuyFuelTankCredit", "BuyWorkshopCredit", "ChangeNameCredit",
        "AddOrderShipCredit", "MonthlyFuelTankOperationCost", "MonthlyWorkshopOperationCost", "ResetBidBlockTimeCredit", "SpecialBidCredit",
        "GetLicenseCredit", "LoginBonusCredit", "DiscountRateOfBuyShipCostCoupon", "DiscountRateOfFuelPriceCoupon",
        "DiscountRateOfMaintenanceCostCoupon", "DailyBonusTryAgainCredit", "MailToAllCredit", "OpenBranchCost", "BranchOperationCost" };

    static string LoadUserData5(World w, Company c, string[] f)
    {
        List<UserNews> user_news = w.UserNews.Where(n => n.Company != c.CompanyName).TakeLast(10).ToList();
        c.NewsSeen = w.News.Count;
        c.UserNewsSeen = w.UserNews.Count;
        return J(w.News.Count, w.News.Select(x => x.Fields()), c.Alarms.Count, c.Alarms.Select(x => x.Fields()),
            w.Notices.Count, w.Notices.Select(x => x.Fields()), user_news.Count, user_news.Select(x => x.Fields()),
            w.Wharfs.Count, w.Wharfs.Select(x => x.Fields()), credits.Select(w.C), w.Const["LicenseValue"],
            w.C("TrustRewardcredit"), w.C("GameOverCash"), w.C("GameOverValuePercent"), w.PlayEndTime, "load_ok");
    }
}
