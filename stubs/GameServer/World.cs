/*
 * Builds the server's state in memory in one pass of its constructor: each tab-separated line of
 * the seed file is routed by its first column into constants, ship models, ports, regions, wharfs,
 * notices or news, and empty or '#' lines are skipped. The port table is read next and sets the
 * region and map position of ports 0 to 89, so the seed must already hold a port for each of those
 * ids. The constants MAP_WIDTH and NM_PER_UNIT must exist before the 90 by 90 distance matrix is
 * filled, where the x distance is taken the shorter way across the wrapping map width. C reads
 * only the first value of a constant's list. Game times in YYYYMMDDtt form pass through DateTime
 * to day-based ticks and back, so a date part that is not a real calendar date throws. The record
 * classes keep plain fields and hand them to replies through Fields in a fixed order, and NewID
 * draws ten characters until no company already has that user id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

// Stand-in of the game's server: its state in memory (accounts with their companies, ships, bids,
// contracts, alarms; ports, ship models, news), seeded from seed.txt and the client's port table
// (src/Resources/Data/port.txt). Each record lists its reply fields in the client parser's order.
namespace ServerState
{
    public partial class World
    {
        public readonly ServerSettings Settings;
        public readonly Dictionary<string, long[]> Const = new Dictionary<string, long[]>();
        public readonly List<Model> Models = new List<Model>();
        public readonly Port[] Ports = new Port[90];
        public readonly Region[] Regions = new Region[8];
        public readonly List<Wharf> Wharfs = new List<Wharf>();
        public readonly int[,] Distance = new int[90, 90];
        public readonly List<Company> Companies = new List<Company>();
        public readonly Dictionary<string, string> Social = new Dictionary<string, string>(); // social id -> user id
        public readonly List<News> News = new List<News>();
        public readonly List<Notice> Notices = new List<Notice>();
        public readonly List<UserNews> UserNews = new List<UserNews>();
        public readonly long ChannelEnd; // yyyyMMddHHmmss, 0 = none
        public long NextAlarm = 1;

        public World(ServerSettings settings)
        {
            Settings = settings;
            foreach (string line in File.ReadAllLines(settings.SeedFile))
            {
                if (line.Length == 0 || line[0] == '#') continue;
                string[] c = line.Split('\t');
                float F(int i) => float.Parse(c[i], CultureInfo.InvariantCulture);
                int I(int i) => int.Parse(c[i]);
                if (c[0] == "const") Const[c[1]] = c.Skip(2).Select(long.Parse).ToArray();
                else if (c[0] == "ship") Models.Add(new Model { Id = I(1), Type = I(2), Class = I(3), Price = I(4), Dwt = I(5), Speed = I(6),
                    FuelTank = I(7) * 100000L, FuelUse = (int)Math.Round(F(8) * 100000), DailyCost = I(9), EntryFee = I(10), DockingFee = I(11),
                    Length = I(12), Width = I(13), Delivery = I(14), Release = I(15), UrgentCredit = I(16), UpgradeCredit = I(17) });
                else if (c[0] == "port")
                {
                    Port p = new Port { Id = I(1), Exist = I(2), Value = long.Parse(c[3]), Pier = new[] { I(4), I(5), I(6), I(7) },
                        Business = I(8), TrailerPrice = I(9), WarehousePrice = I(10) };
                    Array.Fill(p.Fuel, I(11));
                    for (int k = 12; k < c.Length; k++) p.Export[k - 12] = I(k);
                    Ports[p.Id] = p;
                }
                else if (c[0] == "region")
                {
                    Region r = new Region { Id = I(1), Trend0 = I(2), Trend1 = I(3) };
                    for (int k = 0; k < 40; k++) r.Value[k] = (float)Math.Round(F(4) - k * F(5), 3);
                    Regions[r.Id] = r;
                }
                else if (c[0] == "wharf") Wharfs.Add(new Wharf { Level = I(1), Type = I(2), MaxDwt = I(3), Ratio = F(4) });
                else if (c[0] == "notice") Notices.Add(new Notice { Date = long.Parse(c[1]), Title = c[2], Msg = c[3] });
                else if (c[0] == "news") News.Add(new News { Msg = I(1), Arg1 = I(2), Arg2 = I(3), Arg3 = I(4), Arg4 = I(5), Date = I(6), Effect = I(7) });
            }
            // The client's port table: region in column 1, map x and z in columns 3 and 4.
            string[] rows = File.ReadAllText(settings.PortFile).Split('\n');
            for (int i = 0; i < 90; i++)
            {
                string[] c = rows[i].Split('\t');
                Ports[i].Region = int.Parse(c[1]);
                Ports[i].X = float.Parse(c[3], CultureInfo.InvariantCulture);
                Ports[i].Z = float.Parse(c[4], CultureInfo.InvariantCulture);
            }
            // Sea distance in nautical miles: the straight line, the shorter way round the map's width.
            for (int i = 0; i < 90; i++)
                for (int j = 0; j < 90; j++)
                {
                    double dx = Math.Abs(Ports[i].X - Ports[j].X);
                    dx = Math.Min(dx, C("MAP_WIDTH") - dx);
                    Distance[i, j] = (int)Math.Round(C("NM_PER_UNIT") * Math.Sqrt(dx * dx + Math.Pow(Ports[i].Z - Ports[j].Z, 2)));
                }
            if (settings.ChannelMinutes > 0) ChannelEnd = Stamp(settings.Clock().AddMinutes(settings.ChannelMinutes));
        }

        public long C(string name) { return Const[name][0]; }
        public int PlayEndTime { get { return (int)C("PLAY_END_TIME"); } }
        // The game time the client's clock may reach (ChannelProceedTime): here, the end of play.
        public int ProceedTime { get { return PlayEndTime; } }

        public Company Find(string user_id, string passwd)
        {
            return Companies.FirstOrDefault(c => c.UserID == user_id && c.Passwd == passwd);
        }

        // The place in the rank list's order by value or traffic (equal figures in the order the companies joined).
        public int Rank(Company c, Func<Company, long> by) { return Companies.OrderByDescending(by).ToList().IndexOf(c) + 1; }

        // A port opens (1) once its opening date has come in this company's game time.
        public int Exist(Port p, Company c) { return p.Exist > 1 && p.Exist <= c.Time / 100 ? 1 : p.Exist; }

        public static long Stamp(DateTime t) { return long.Parse(t.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)); }

        // Game time YYYYMMDDtt (100 ticks a day) to ticks since 2000-01-01 and back.
        public static long Ticks(int t)
        {
            return (long)(new DateTime(t / 1000000, t / 10000 % 100, t / 100 % 100) - new DateTime(2000, 1, 1)).TotalDays * 100 + t % 100;
        }
        public static int AddYears(int t, int years)
        {
            DateTime d = new DateTime(t / 1000000, t / 10000 % 100, t / 100 % 100).AddYears(years);
            return d.Year * 1000000 + d.Month * 10000 + d.Day * 100 + t % 100;
        }
        public static int GameTime(long ticks)
        {
            DateTime d = new DateTime(2000, 1, 1).AddDays(ticks / 100);
            return d.Year * 1000000 + d.Month * 10000 + d.Day * 100 + (int)(ticks % 100);
        }

        public string NewID()
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            string id;
            do id = new string(Enumerable.Range(0, 10).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray());
            while (Companies.Any(c => c.UserID == id));
            return id;
        }
    }

    public partial class Model
    {
        public int Id, Type, Class, Price, Dwt, Speed, FuelUse, DailyCost, EntryFee, DockingFee, Length, Width, Delivery, Release, UrgentCredit, UpgradeCredit;
        public long FuelTank;
        public object[] Fields() { return new object[] { Id, Type, Class, Price, Dwt, Speed, FuelTank, FuelUse, DailyCost, EntryFee, DockingFee, Length, Width, Delivery, Release, UrgentCredit, UpgradeCredit }; }
    }

    public partial class Port
    {
        public int Id, Region, Exist, Business, TrailerPrice, WarehousePrice;
        public float X, Z;
        public long Value;
        public int[] Pier, Fuel = new int[12], Export = new int[10];
    }

    public class Region
    {
        public int Id, Trend0, Trend1;
        public float[] Value = new float[40];
        public object[] Fields() { return new object[] { Id, Trend0, Trend1, Value }; }
    }

    public class Wharf
    {
        public int Level, Type, MaxDwt;
        public float Ratio;
        public object[] Fields() { return new object[] { Level, Type, MaxDwt, Ratio }; }
    }

    public partial class Company
    {
        public int UserIdx, Credit, MainPort, Time, Experience, Trust, License, TrustReward, BidBlockTime, Star, PreRank, PlayMode, Paid, InAppSum, NewMail;
        public int Stage; // 0 new, 1 play mode chosen, 2 company named, 3 headquarters chosen
        public int GameEndRewardCredit, GameEndStarPoint;
        public bool TutorialDone = true, GameEnd;
        public string UserID, Passwd, Nickname, CompanyName;
        public long Cash, Value, TotalVolume, TotalDistance;
        public int[] Colors = new int[2], Coupons = new int[3];
        // The 15 statement lines in update_company_data's order (freight_income ... buyasset_exp), each [0..2].
        public long[][] Statement = Enumerable.Range(0, 15).Select(_ => new long[3]).ToArray();
        public long[] ValueHistory = new long[41], VolumeHistory = new long[41];
        public DateTime Seen, BonusDay; // last request after login; last login bonus
        public List<Ship> Ships = new List<Ship>();
        public List<Bid> Bids = new List<Bid>();
        public List<LongContract> LongContracts = new List<LongContract>();
        public List<UserPort> Ports = new List<UserPort>();
        public List<Alarm> Alarms = new List<Alarm>();
    }

    public partial class Ship
    {
        public int Idx, Model, Value, Lifetime = 10000000, DepartLifetime = 10000000, Dwt, RegularSpeed, FuelUse, Upgrade, Status = -2, Regular;
        public string Name;
        public int[] Port = { -1, -1, -1, -1, -1 };
        public int Speed = 3, Loads, RegularFare;
        public long Fuel, DepartFuel;
        public float AvgFuelCost;
        public int Maintenance = 10000000, MaintenanceEnd, DepartMaintenance = 10000000, DepartTime, ArrivalTime, NextPortStop, EveryPortStop;
        public int EventType, EventTime, EventPeriod, EventArg0;
        public bool MaintainReady, NavigateReady;
        public long TotalVolume, TotalDistance;
        public long[] Shipments = new long[13], Profit = new long[13];
        // Short contracts on board, packed at the front: item, weight, fare, from, to, deadline, trust, exp, id.
        public int[] CItem = new int[6], CWeight = new int[6], CFare = new int[6], CFrom = new int[6], CTo = new int[6],
            CDeadline = new int[6], CTrust = new int[6], CExp = new int[6], CId = new int[6];
        public object[] Fields()
        {
            return new object[] { Idx, Model, Name, Value, Lifetime, DepartLifetime, Dwt, RegularSpeed, FuelUse, Upgrade, Status, Regular, Port,
                Speed, Loads, RegularFare, Fuel, DepartFuel, AvgFuelCost, Maintenance, MaintenanceEnd, DepartMaintenance, DepartTime, ArrivalTime,
                NextPortStop, EveryPortStop, EventType, EventTime, EventPeriod, EventArg0, MaintainReady ? 1 : 0, NavigateReady ? 1 : 0,
                TotalVolume, TotalDistance, Shipments, Profit, CItem, CWeight, CFare, CFrom, CTo, CDeadline, CTrust, CExp, CId };
        }
    }

    public partial class Bid
    {
        public int Idx, From, To, Item, BidPrice, BidEndPlayTime, Win, Period, WeightYear, MaxBidPrice, WinCompanyNum, BidCount, EarnExp;
        public long BidEndTime; // yyyyMMddHHmmss
        public object[] Fields() { return new object[] { Idx, From, To, Item, BidPrice, BidEndPlayTime, Win, Period, WeightYear, MaxBidPrice, BidEndTime / 100, WinCompanyNum, BidCount, EarnExp }; }
    }

    public partial class LongContract
    {
        public int Idx, From, To, Item, Status, Period, WeightYear, FareYear, ContractTime, StartTime, CurrentPeriod, ShipmentWeight, CompleteWeight, EarnExp;
        public object[] Fields() { return new object[] { Idx, From, To, Item, Status, Period, WeightYear, FareYear, ContractTime, StartTime, CurrentPeriod, ShipmentWeight, CompleteWeight, EarnExp }; }

        // The client's rule (GameTimer.ProcessLongContract) at game time t: a year ending short of its weight fails the
        // contract (3), the last year carried in full completes it (2).
        public void End(int t)
        {
            if (Status > 1 || t < World.AddYears(Status == 0 ? ContractTime : StartTime, Status == 0 ? 1 : CurrentPeriod)) return;
            if (CompleteWeight < WeightYear) Status = 3;
            else if (CurrentPeriod >= Period) Status = 2;
        }
    }

    public partial class UserPort
    {
        public int Port, Branch, Workshop, FuelTank, Trailer, Warehouse;
        public long[] WorkshopSave = new long[2], FuelTankSave = new long[2], TrailerIncome = new long[2], WarehouseIncome = new long[2];
        public object[] Fields() { return new object[] { Port, Branch, Workshop, FuelTank, Trailer, Warehouse, WorkshopSave, FuelTankSave, TrailerIncome, WarehouseIncome }; }
    }

    public partial class Alarm
    {
        public long Idx;
        public int Msg, Arg0, Arg1, Arg2, Date;
        public object[] Fields() { return new object[] { Idx, Msg, Arg0, Arg1, Arg2, Date }; }
    }

    public class News
    {
        public int Msg, Arg1, Arg2, Arg3, Arg4, Date, Effect;
        public object[] Fields() { return new object[] { Msg, Arg1, Arg2, Arg3, Arg4, Date, Effect }; }
    }

    public class Notice
    {
        public string Title, Msg;
        public long Date;
        public object[] Fields() { return new object[] { Title, Msg, Date }; }
    }

    public class UserNews
    {
        public string Company;
        public int NewsIdx, Arg0, Arg1;
        public object[] Fields() { return new object[] { Company, NewsIdx, Arg0, Arg1 }; }
    }
}
