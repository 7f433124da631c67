using System;
using System.Linq;
using ServerState;

// Stand-in of the game's server: ships and voyages (order, deploy, stops, speed, name, departure, arrival, maintenance,
// voyage events), in the field order of the client's callers (BuyShipVC, WorldMapVC, ShipDetail1VC,
// RegisterNicknameVC, GameTimer).
public static partial class GameServer
{
    // The company's ship with fleet idx f[i], or null.
    static Ship FleetShip(Company c, string[] f, int i)
    {
        return int.TryParse(f[i], out int idx) ? c.Ships.FirstOrDefault(s => s.Idx == idx) : null;
    }

    static int AddDays(int time, int days) { return World.GameTime(World.Ticks(time) + days * 100L); }

    // RequestID, model, type (0 normal, 1 urgent, 2 extra beyond two in the yard), coupon (0/1), CurrentTime, UserID, Passwd
    static string ShipOrder(World w, Company c, string[] f)
    {
        Model m = w.Models.FirstOrDefault(x => x.Id.ToString() == f[1]);
        int type = int.Parse(f[2]), now = int.Parse(f[4]);
        if (m == null || m.Type < 0 || m.Release == 0 || m.Release > now / 100) return "not_released";
        if (c.Ships.Count >= 100) return "ship_num_over";
        if (c.License < (m.Type <= 1 ? m.Type : m.Type + 1)) return "license_low";
        bool coupon = f[3] == "1" && c.Coupons[0] > 0;
        long price = coupon ? (long)Math.Round(m.Price * (1 - w.C("DiscountRateOfBuyShipCostCoupon") * 0.01)) : m.Price;
        if (c.Cash < price) return "not_enough_cash";
        int building = c.Ships.Count(s => s.Status == -2);
        if (type == 0 && building >= 2) return "shipyard_full";
        int credit = type == 1 ? m.UrgentCredit : type == 2 ? (int)w.C("AddOrderShipCredit") : 0;
        if (c.Credit < credit) return "not_enough_credit";

        c.Cash -= price;
        c.Credit -= credit;
        c.Value += m.Price - price;
        c.Statement[13][0] += price; // buyship_exp
        if (coupon) c.Coupons[0]--;
        // The client numbers the new ship as its last ship's idx + 1.
        Ship ship = new Ship { Idx = c.Ships.Count == 0 ? 1 : c.Ships[c.Ships.Count - 1].Idx + 1, Model = m.Id, Name = "Building",
            Value = m.Price, Dwt = m.Dwt, RegularSpeed = m.Speed, FuelUse = m.FuelUse, DepartTime = now,
            ArrivalTime = type == 1 ? now : AddDays(now, m.Delivery) };
        c.Ships.Add(ship);
        w.UserNews.Add(new UserNews { Company = c.CompanyName, NewsIdx = 1, Arg0 = m.Id }); // the other companies' news line
        return J(ship.ArrivalTime, price, credit, "order_ship_ok");
    }

    // RequestID, ship idx, port, CurrentTime, UserID, Passwd: a delivered ship goes to a port whose pier takes its size.
    static string ShipDeploy(World w, Company c, string[] f)
    {
        Ship s = FleetShip(c, f, 1);
        int port = int.Parse(f[2]);
        if (s == null || s.Status != -2 || s.ArrivalTime > int.Parse(f[3])) return "not_delivered";
        if (port < 0 || port >= 90 || w.Exist(w.Ports[port], c) != 1) return "no_port";
        int type = w.Models.First(x => x.Id == s.Model).Type;
        if (w.Ports[port].Pier[type >= 3 ? type - 1 : type] <= 0) return "small_pier";
        s.Status = -1;
        s.Port[0] = s.Port[1] = port;
        return "deploy_new_ship_ok";
    }

    // RequestID, CurrentTime, ship idx, port_stop (> 0 next port, -1 every port, 0 none), UserID, Passwd
    static string ShipNextPortStop(World w, Company c, string[] f)
    {
        Ship s = FleetShip(c, f, 2);
        if (s == null) return "no_ship";
        int stop = int.Parse(f[3]);
        s.NextPortStop = stop > 0 ? stop : 0;
        s.EveryPortStop = stop == -1 ? 1 : 0;
        return "update_next_port_stop_ok";
    }

    // RequestID, ship idx, speed (0-5), on route (1/0), CurrentTime, UserID, Passwd: the rest of a voyage is re-timed
    // at the new speed; the reply's first field is the arrival time.
    static string ShipChangeSpeed(World w, Company c, string[] f)
    {
        Ship s = FleetShip(c, f, 1);
        int speed = int.Parse(f[2]);
        if (s == null || speed < 0 || speed > 5) return "no_ship";
        long[] level = w.Const["SHIP_SPEED_LEVEL"];
        if (s.Status == 1 || s.Status == 4 || s.Status == 5)
        {
            long now = World.Ticks(int.Parse(f[4]));
            long left = Math.Max(0, World.Ticks(s.ArrivalTime) - now);
            s.ArrivalTime = World.GameTime(now + left * level[s.Speed] / level[speed]);
        }
        s.Speed = speed;
        return J(s.ArrivalTime, "change_speed_ok");
    }

    // RequestID, ship idx, name, CurrentTime, UserID, Passwd
    static string ShipRename(World w, Company c, string[] f)
    {
        Ship s = FleetShip(c, f, 1);
        if (s == null || f[2].Trim().Length == 0) return "no_ship";
        s.Name = f[2].Trim();
        return "change_ship_name_ok";
    }

    // RequestID, ship idx, port to, arrival time, fuel cost, docking fee, contract count, contract idxs, CurrentTime, UserID, Passwd:
    // a ship anchored off a regular route sails with the tank full and the short contracts it took from its port's offer.
    static string ShipNavigateStart(World w, Company c, string[] f)
    {
        Ship s = FleetShip(c, f, 1);
        int n = int.Parse(f[6]), now = int.Parse(f[7 + n]);
        int[][] taken = f.Skip(7).Take(n).Select(id => c.PortContracts.FirstOrDefault(x => x[1].ToString() == id)).ToArray();
        if (s == null || s.Status != 0 || s.Regular == 1 || n > 6 || taken.Any(x => x == null || w.TakenContracts.Contains((now / 100, x[1])))) return "not_anchor";
        int fuel = int.Parse(f[4]), docking = int.Parse(f[5]);
        c.Cash -= fuel + docking;
        c.Value -= fuel + docking;
        c.Statement[6][0] += fuel;
        c.Statement[4][0] += docking;
        s.Status = 1;
        s.Port[0] = s.Port[1];
        s.Port[1] = int.Parse(f[2]);
        s.DepartTime = now;
        s.ArrivalTime = int.Parse(f[3]);
        s.Fuel = s.DepartFuel = w.Models[s.Model].FuelTank;
        s.DepartLifetime = s.Lifetime;
        s.DepartMaintenance = s.Maintenance;
        s.Loads = 0;
        for (int k = 0; k < n; k++)
        {
            int[] x = taken[k];
            s.CId[k] = x[1]; s.CItem[k] = x[2]; s.CWeight[k] = x[3]; s.CFare[k] = x[4]; s.CFrom[k] = s.Port[0]; s.CTo[k] = x[5];
            s.CTrust[k] = x[6]; s.CExp[k] = x[7]; s.CDeadline[k] = AddDays(now, x[8]);
            s.Loads += x[3];
            w.TakenContracts.Add((now / 100, x[1]));
        }
        return J(s.Idx, "navigate_start_ok");
    }

    // RequestID, ship idx, lifetime, maintenance, fuel (x100000), CurrentTime, UserID, Passwd: the ship is in its destination port,
    // where its short contracts are delivered: their fares, trust and experience go to the company.
    static string ShipNavigateDone(World w, Company c, string[] f)
    {
        Ship s = FleetShip(c, f, 1);
        if (s == null || !(s.Status == 1 || s.Status == 4 || s.Status == 5) || s.ArrivalTime > int.Parse(f[5])) return "not_arrived";
        s.Status = 3;
        s.Lifetime = int.Parse(f[2]);
        s.Maintenance = int.Parse(f[3]);
        s.Fuel = long.Parse(f[4]);
        s.TotalDistance += w.Distance[s.Port[0], s.Port[1]];
        s.EventType = s.EventTime = s.EventPeriod = s.EventArg0 = 0;
        for (int k = 0; k < 6 && s.CItem[k] > 0; k++)
        {
            c.Cash += s.CFare[k];
            c.Value += s.CFare[k];
            c.Statement[0][0] += s.CFare[k];
            c.Trust += s.CTrust[k];
            c.Experience += s.CExp[k];
        }
        s.TotalVolume += s.Loads;
        c.TotalVolume += s.Loads;
        s.Loads = 0;
        foreach (int[] field in new[] { s.CItem, s.CWeight, s.CFare, s.CFrom, s.CTo, s.CDeadline, s.CTrust, s.CExp, s.CId }) Array.Clear(field);
        return J(s.Idx, "navigate_done_ok");
    }

    // RequestID, ship idx, maintenance to reach (x100000), end time, cost, CurrentTime, UserID, Passwd: a ship anchored off a
    // regular route goes into maintenance.
    static string ShipMaintainStart(World w, Company c, string[] f)
    {
        Ship s = FleetShip(c, f, 1);
        if (s == null || s.Status != 0 || s.Regular == 1) return "not_anchor";
        int cost = int.Parse(f[4]);
        c.Cash -= cost;
        c.Value -= cost;
        c.Statement[7][0] += cost;
        s.Status = 2;
        s.MaintainTo = int.Parse(f[2]);
        s.MaintenanceEnd = int.Parse(f[3]);
        return "maintain_start_ok";
    }

    // RequestID, ship idx, CurrentTime, UserID, Passwd: maintenance ends with the ship at the maintenance it was to reach.
    static string ShipMaintainDone(World w, Company c, string[] f)
    {
        Ship s = FleetShip(c, f, 1);
        if (s == null || s.Status != 2 || s.MaintenanceEnd > int.Parse(f[2])) return "not_maintained";
        s.Status = 0;
        s.Maintenance = s.MaintainTo;
        s.MaintenanceEnd = 0;
        return J(s.Idx, s.Maintenance, "maintain_done_ok");
    }

    // RequestID, ship idx, event type, event time, period, arg0, CurrentTime, UserID, Passwd: the voyage's coming event.
    static string ShipMakeEvent(World w, Company c, string[] f)
    {
        Ship s = FleetShip(c, f, 1);
        if (s == null || s.Status != 1) return "no_ship";
        s.EventType = int.Parse(f[2]);
        s.EventTime = int.Parse(f[3]);
        s.EventPeriod = int.Parse(f[4]);
        s.EventArg0 = int.Parse(f[5]);
        return J(s.Idx, "make_event_ok");
    }

    // RequestID, ship idx, CurrentTime, UserID, Passwd: the stored event (1 or 3) whose time has come stops the ship.
    static string ShipTriggerEvent(World w, Company c, string[] f)
    {
        Ship s = FleetShip(c, f, 1);
        if (s == null || s.Status != 1 || !(s.EventType == 1 || s.EventType == 3) || s.EventTime > int.Parse(f[2])) return "no_event";
        s.Status = 4;
        return J(s.Idx, "trigger_event_ok");
    }
}

namespace ServerState
{
    public partial class Ship
    {
        public int MaintainTo = 10000000; // the maintenance (x100000) it has when its maintenance ends
    }
}
