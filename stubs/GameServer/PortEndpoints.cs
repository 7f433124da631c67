using System;
using System.Collections.Generic;
using System.Linq;
using ServerState;

// Stand-in of the game's server: the port (its contracts and auctions), long-term contracts, regular
// routes and the sale of a ship, in the exact field order of the client's parsers.
public static partial class GameServer
{
    // Sailing (1), stopped by an event (4) or delayed (5): at sea; -2 is still being built.
    static bool AtSea(ServerState.Ship s) { return s.Status == 1 || s.Status == 4 || s.Status == 5; }

    static ServerState.Ship ShipOf(Company c, string idx) { return c.Ships.FirstOrDefault(s => s.Idx == int.Parse(idx)); }

    // An item's kind is the ship type that carries it; its pier size is the kind less one (kind 0 uses size 0).
    static int Kind(int item) { return item / 30 + (item >= 70 ? 1 : 0); }
    static int Size(int item) { return Math.Max(Kind(item) - 1, 0); }

    // Sizes 1-2 need a tanker pier (2) at both ports, size 3 a large one (3); size 0 any open port.
    static bool Serves(World w, Company c, Port p, int size)
    {
        int pier = size == 0 ? -1 : size == 3 ? 3 : 2;
        return w.Exist(p, c) == 1 && (pier < 0 || p.Pier[pier] > 0);
    }

    // portIdx, route_mode, CurrentTime, UserID, Passwd: short contracts drawn for this port and game day (two
    // per export item, to open ports that fit; those taken leave it), and the port's open auctions of long-term
    // contracts. The company's delivered (-1) and arrived (3) ships in this port lie anchored (0) from now.
    static string GetPortData(World w, Company c, string[] f)
    {
        Port port = w.Ports[int.Parse(f[0])];
        int day = int.Parse(f[2]) / 100;
        foreach (ServerState.Ship s in c.Ships)
            if (s.Port[1] == port.Id && (s.Status == -1 || s.Status == 3)) s.Status = 0;
        Random rnd = new Random(port.Id * 100003 + day);
        List<int[]> shorts = new List<int[]>();
        int drawn = 0;
        foreach (int item in port.Export.TakeWhile(x => x > 0))
        {
            List<Port> to = w.Ports.Where(p => p != port && Serves(w, c, p, Size(item)) && port.Pier[Size(item)] > 0).ToList();
            for (int k = 0; k < 2 && to.Count > 0; k++)
            {
                Port dest = to[rnd.Next(to.Count)];
                int weight = rnd.Next(5, 50) * 100, dist = w.Distance[port.Id, dest.Id], idx = port.Id * 1000 + drawn++;
                if (!w.TakenContracts.Contains((day, idx)))
                    shorts.Add(new[] { Size(item), idx, item, weight, weight * dist / 40, dest.Id, 1, 1 + weight / 1000, 10 + dist / 300, 1, 0 });
            }
        }
        c.PortContracts = shorts;
        long now = World.Stamp(w.Settings.Clock());
        foreach (int item in port.Export.Where(x => x >= 30))
            if (!w.Auctions.Any(a => a.From == port.Id && a.Item == item && a.BidEndTime > now))
            {
                List<Port> to = w.Ports.Where(p => p != port && Serves(w, c, p, Size(item))).ToList();
                if (to.Count == 0) continue;
                Port dest = to[rnd.Next(to.Count)];
                int weight_year = rnd.Next(10, 100) * 1000;
                w.Auctions.Add(new Bid { Idx = w.Auctions.Count + 1, From = port.Id, To = dest.Id, Item = item, Period = rnd.Next(3, 6), WeightYear = weight_year,
                    MaxBidPrice = weight_year / 1000 * w.Distance[port.Id, dest.Id] * 10, WinCompanyNum = rnd.Next(1, 4), EarnExp = weight_year / 1000,
                    // the client counts whole minutes (it reads the end time without its seconds)
                    BidEndTime = World.Stamp(w.Settings.Clock().AddMinutes(w.C("BID_MINUTES"))) / 100 * 100 });
            }
        List<Bid> open = w.Auctions.Where(a => a.From == port.Id && a.BidEndTime > now).ToList();
        return J(now, w.ProceedTime, port.Value, 0, "", port.Pier, new long[5], new long[20], shorts.Count, shorts, open.Count,
            open.Select(a => new object[] { a.Item, a.To, a.Idx, a.Period, a.WeightYear, a.MaxBidPrice, a.BidEndTime / 100, a.WinCompanyNum,
                Bidders(w, a.Idx), a.EarnExp }), "get_port_data_ok");
    }

    static int Bidders(World w, int idx) { return w.Companies.Count(x => x.Bids.Any(b => b.Idx == idx)); }

    // Rq, auction idx, bid price, CurrentTime, UserID, Passwd: one bid a company on an open auction, at a price from 1 up
    // to its maximum, none before the company's bid_block_time (game time); the answer is the auction's bidder count.
    static string BidLongTermContract(World w, Company c, string[] f)
    {
        Bid a = w.Auctions.FirstOrDefault(x => x.Idx == int.Parse(f[1]) && x.BidEndTime > World.Stamp(w.Settings.Clock()));
        int price = int.Parse(f[2]);
        if (a == null) return "bid_closed";
        if (price <= 0 || price > a.MaxBidPrice) return "wrong_bid_price";
        if (c.Bids.Any(b => b.Idx == a.Idx)) return "already_bid";
        if (int.Parse(f[3]) < c.BidBlockTime) return "bid_blocked";
        Bid bid = a.Copy();
        bid.BidPrice = price;
        c.Bids.Add(bid);
        bid.BidCount = Bidders(w, a.Idx);
        return J(bid.BidCount, "bid_long_term_contract_ok");
    }

    // Rq, bid idx, CurrentTime, UserID, Passwd: the lowest bids win, up to the auction's winner count; each winner
    // gets a long-term contract waiting to start at its bid's fare. Settled once; a later request reads the same result.
    static string GetContractBiddingResult(World w, Company c, string[] f)
    {
        int idx = int.Parse(f[1]);
        Bid mine = c.Bids.FirstOrDefault(b => b.Idx == idx);
        if (mine == null) return "no_bid";
        List<(Company company, Bid bid)> bids = w.Companies.SelectMany(x => x.Bids.Where(b => b.Idx == idx && b.BidPrice > 0).Select(b => (x, b)))
            .OrderBy(x => x.b.BidPrice).ToList();
        List<(Company company, Bid bid)> winners = bids.Take(Math.Clamp(mine.WinCompanyNum, 1, 5)).ToList();
        foreach ((Company company, Bid bid) in bids.Where(x => x.bid.Win == 0))
        {
            bid.Win = winners.Any(x => x.bid == bid) ? 1 : 2;
            if (bid.Win == 1)
            {
                bid.ContractIdx = company.LongContracts.Select(x => x.Idx).DefaultIfEmpty(0).Max() + 1;
                company.LongContracts.Add(new LongContract { Idx = bid.ContractIdx, From = bid.From, To = bid.To, Item = bid.Item, Period = bid.Period,
                    WeightYear = bid.WeightYear, FareYear = bid.BidPrice, ContractTime = (company == c ? int.Parse(f[2]) : company.Time) / 100 * 100, EarnExp = bid.EarnExp });
            }
        }
        return J(idx, mine.From, mine.To, mine.Item, mine.Period, mine.WeightYear, bids.Count,
            Enumerable.Range(0, 5).Select(i => i < winners.Count ? winners[i].company.CompanyName : ""),
            Enumerable.Range(0, 5).Select(i => i < winners.Count ? winners[i].bid.BidPrice : 0),
            mine.Win == 1 ? new object[] { mine.ContractIdx, mine.EarnExp } : new object[0], "get_contract_bidding_result_ok");
    }

    // Rq, contract idx, CurrentTime, UserID, Passwd: a contract completed (2) or failed (3) by then goes, with its alarms (msg 0-6).
    static string DeleteLongTermContract(World w, Company c, string[] f)
    {
        int idx = int.Parse(f[1]);
        c.LongContracts.ForEach(x => x.End(int.Parse(f[2])));
        if (c.LongContracts.RemoveAll(x => x.Idx == idx && x.Status >= 2) == 0) return "not_finished";
        c.Alarms.RemoveAll(a => a.Msg <= 6 && a.Arg0 == idx);
        return "delete_long_term_contract_ok";
    }

    // Rq, ship idx, A, B, C (-1: a shuttle), speed, int_lifetime, CurrentTime, UserID, Passwd
    static string StartRegularOperation(World w, Company c, string[] f)
    {
        ServerState.Ship s = ShipOf(c, f[1]);
        if (s == null || AtSea(s) || s.Status == -2) return "not_anchor";
        s.Regular = 1;
        SetRoute(s, f);
        s.Lifetime = int.Parse(f[6]);
        return "start_regular_operation_ok";
    }

    // Rq, ship idx, A, B, C, speed, CurrentTime, UserID, Passwd
    static string ChangeRegularPort(World w, Company c, string[] f)
    {
        ServerState.Ship s = ShipOf(c, f[1]);
        if (s == null || s.Regular != 1) return "not_regular";
        SetRoute(s, f);
        return "change_regular_port_ok";
    }

    static void SetRoute(ServerState.Ship s, string[] f)
    {
        for (int k = 0; k < 3; k++) s.Port[2 + k] = int.Parse(f[2 + k]);
        s.Speed = int.Parse(f[5]);
    }

    // Rq, ship idx, CurrentTime, UserID, Passwd
    static string CancelRegularOperation(World w, Company c, string[] f)
    {
        ServerState.Ship s = ShipOf(c, f[1]);
        if (s == null || AtSea(s)) return "now_navigating";
        s.Regular = 0;
        s.Port[2] = s.Port[3] = s.Port[4] = -1;
        s.NextPortStop = s.EveryPortStop = 0;
        return "cancel_regular_operation_ok";
    }

    // Rq, ship idx, CurrentTime, UserID, Passwd: a ship in port is sold for 80 % of its value (the price the
    // client shows); the company's value, which holds its cash, loses the other 20 %, and its service-life alarms (msg 7) go.
    static string SellShip(World w, Company c, string[] f)
    {
        ServerState.Ship s = ShipOf(c, f[1]);
        if (s == null || AtSea(s) || s.Status == -2) return "not_anchor";
        int gain = (int)(s.Value * 0.8f);
        c.Ships.Remove(s);
        c.Cash += gain;
        c.Value -= s.Value - gain;
        c.Statement[11][0] += gain;
        c.Alarms.RemoveAll(a => a.Msg == 7 && a.Arg0 == s.Idx);
        return J(gain, s.Value - gain, "sell_ship_ok");
    }
}

namespace ServerState
{
    public partial class World
    {
        // Open and ended auctions of long-term contracts, as the ports offer them (BidPrice unused).
        public readonly List<Bid> Auctions = new List<Bid>();
        // The short contracts ships took: (game day, contract idx).
        public readonly HashSet<(int, int)> TakenContracts = new HashSet<(int, int)>();
    }

    public partial class Company
    {
        // The short contracts the last get_port_data offered: size, idx, item, weight, fare, to, trust, exp, deadline (days), active, active_time.
        public List<int[]> PortContracts = new List<int[]>();
    }

    public partial class Bid
    {
        public int ContractIdx; // the long-term contract a won bid made
        public Bid Copy() { return (Bid)MemberwiseClone(); }
    }
}
