/*
 * Exercises the port scene and its long-term contract features against an in-process server,
 * checking the ServerState records alongside the client's g.gl after each action. StartWith
 * registers a company, puts the ship "Tern" in its main port, applies a setup to the server
 * records and logs in again, then waits until the client's ship and contract counts match the
 * server's. GoPort, OpenRoute, OpenAuctions, Navigate and Depart press the buttons that lead
 * between the main screen, the port, the route view and the world map, each waiting until its view
 * is filled. Rows runs a frame before reading a scroll view's rows so that they exist and are
 * placed. Bids, deletions, route changes, sales and voyages are each followed to both the client
 * and the server.
 */
using System;
using System.Linq;
using ServerState;
using ServerShip = ServerState.Ship;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// J14-J16, J10 and J22: the port with its contracts, long-term contracts and their bidding, regular routes, selling a ship,
// one-off voyages.
public class PortTests
{
    /// <summary>
    /// Looks up the server record of the logged-in user; Single throws unless exactly one company
    /// carries that UserID, so it must be called while the intended user is logged in.
    /// </summary>
    static Company Company() { return Game.World.Companies.Single(c => c.UserID == g.gl.UserID); }

    // A company whose type-3 ship "Tern" lies in its main port (0, Busan: small, tanker and large piers), with what the
    // setup adds; logged in again (no bonus the second time) so that the client holds it all.
    static Company StartWith(Action<Company> setup = null)
    {
        Game.Start();
        Game.Register("Harbour Line");
        Game.RunUntilScene("GameMain", 120f); // the first request of a run may wait for the server's start
        Company company = Company();
        // Model 14 is the ship every test starts with; the port reads its type as 3.
        company.Ships.Add(Ship(1, 14, "Tern", company.MainPort));
        setup?.Invoke(company);
        // Restart logs in again so that the setup's server records reach the client. The wait
        // compares ship and long contract counts against the server because the client loads them
        // after the scene appears.
        Game.Restart();
        Game.RunUntilScene("GameMain");
        Game.RunUntil(() => g.money_vc != null && g.gl.User.ship_num == company.Ships.Count && g.gl.UserLongContractNum == company.LongContracts.Count);
        return company;
    }

    static ServerShip Ship(int idx, int model, string name, int port)
    {
        // Copies price, deadweight, speed, fuel use and a full tank from the model. Port names the
        // given port as both departure and destination, with the three route slots at -1, and
        // Status 0 is the in-port state the tests expect.
        Model m = Game.World.Models[model];
        return new ServerShip { Idx = idx, Model = model, Name = name, Value = m.Price, Dwt = m.Dwt, RegularSpeed = m.Speed, FuelUse = m.FuelUse,
            Fuel = m.FuelTank, Status = 0, Port = new[] { port, port, -1, -1, -1 } };
    }

    // The main screen's port button for the selected port.
    static void GoPort(int port)
    {
        // Sets the selected port before pressing the main screen's port button, which opens that
        // port. The wait on the port name covers the view filling after the scene loads.
        g.gl.SelectedPortIdx = port;
        g.game_main_vc.OnGoPort();
        Game.RunUntilScene("Port");
        Game.RunUntil(() => g.port_vc != null && g.port_vc.textPortName.text != "");
    }

    [Fact]
    public void EnteringAPortShowsItsDataAndContractsAndTappingAnItemPicksIt()
    {
        Company company = StartWith();
        GoPort(company.MainPort);
        Assert.Equal(g.gl.PortInfo[company.MainPort].name, g.port_vc.textPortName.text);
        Assert.Equal("$" + Currency.currency(Game.World.Ports[company.MainPort].Value), g.port_vc.textPortValue.text);
        // The port shows its name, its value from the server's port record and Tern with ship type
        // 3, and it offers at least one long-term contract.
        Assert.Equal("Tern", g.port_vc._ShipInfo.textShipName.text);
        Assert.Equal(3, g.port_vc.selected_ship_type);
        Assert.True(g.port_vc.textLongContractNum.text != "0");

        // Every listed contract item must be a shipment that model 14 may carry. Tapping the first
        // item puts its contract first in SelectedContractList and marks its text with "* ".
        SelectedContractItem[] items = g.port_vc.trContractItems.GetComponentsInChildren<SelectedContractItem>();
        Assert.NotEmpty(items);
        Assert.All(items, i => Assert.True(Function.IsValidShipment(14, g.gl.PortContract[2, int.Parse(i.name)].item)));
        items[0].OnPointerDown(null);
        Assert.Equal(1, g.gl.SelectedContractListNum);
        Assert.Equal(g.gl.PortContract[2, int.Parse(items[0].name)].idx, g.gl.SelectedContractList[0].idx);
        Assert.StartsWith("* ", items[0].GetComponent<UnityEngine.UI.Text>().text);

        // Opened from the port, the long-term list is filtered by port, shows its all button and
        // hides the port info until it is closed.
        g.port_vc.OnLongTermContractList();
        Game.RunUntil(() => g.long_term_contract_list_vc != null);
        Assert.True(g.gl.LongTermContractListByPort);
        Assert.True(g.long_term_contract_list_vc.buttonAll.gameObject.activeSelf);
        Assert.False(g.port_vc._PortInfo.activeSelf);
        g.long_term_contract_list_vc.OnClose();
        Assert.True(g.port_vc._PortInfo.activeSelf && g.port_vc._ShipInfo.gameObject.activeSelf);

        // Returning to the main screen clears port_vc.
        g.port_vc.OnGameMain();
        Game.RunUntilScene("GameMain");
        Assert.Null(g.port_vc);

        // a ship action's port button
        g.ship_action_list_vc.AddShipAction(1, ShipActionListUnit.ShipActionType.NavigationDone);
        // Confirming a navigation-done action for ship 1 opens the port again with Tern.
        g.ship_action_list_vc.OnCofirmUnit();
        Game.RunUntil(() => g.port_vc != null && g.port_vc.textPortName.text != "");
        Assert.Equal("Tern", g.port_vc._ShipInfo.textShipName.text);
        Assert.Empty(Player.Errors);
    }

    static T[] Rows<T>(ScrollViewController list) where T : Component
    {
        // One frame lets the scroll view create and place its rows before they are read.
        Player.Frame();
        return list.rectTrScrollLayer.GetComponentsInChildren<T>();
    }

    [Fact]
    public void ContractListHasItsTabsSortsDetailAndDeletesAFinishedContractWithItsAlarms()
    {
        Company company = StartWith(c =>
        {
            // Tern runs a regular route through ports 2 and 3. Contract 1 is running, contract 2
            // has status 2 and contract 3 waits from port 2 to 3; alarm 5 refers to contract 2
            // through Arg0.
            c.Ships[0].Regular = 1; c.Ships[0].Port[2] = 2; c.Ships[0].Port[3] = 3;
            c.LongContracts.Add(new LongContract { Idx = 1, From = 0, To = 1, Item = 35, Status = 1, Period = 3, WeightYear = 20000, FareYear = 900000, StartTime = 2019080100, CurrentPeriod = 1 });
            c.LongContracts.Add(new LongContract { Idx = 2, From = 1, To = 0, Item = 95, Status = 2, Period = 1, WeightYear = 10000, FareYear = 500000 });
            c.LongContracts.Add(new LongContract { Idx = 3, From = 2, To = 3, Item = 75, Status = 0, Period = 2, WeightYear = 30000, FareYear = 700000, ContractTime = 2019120100 });
            c.Alarms.Add(new Alarm { Idx = 5, Msg = 6, Arg0 = 2, Date = 20191201 });
        });

        // Bottom button 0 opens the list. textContractNum gives each tab's count, and the third
        // tab is blank with its badge hidden.
        g.game_main_vc.OnTouchBottomButton(0);
        Game.RunUntil(() => g.long_term_contract_list_vc != null);
        LongTermContractListVC list = g.long_term_contract_list_vc;
        Assert.Equal(new[] { "3", "1", "", "1", "1" }, list.textContractNum.Select(t => t.text));
        Assert.False(list.imageContractNum[2].gameObject.activeSelf);

        // Sort key 1 orders rows by destination name; read top to bottom by descending y, they
        // must match an ordinal sort. Toggling the order reverses them, and the list type is
        // stored as 1.
        list.OnChangeSortBy(1);
        string[] by_arrival = Rows<LongTermContractListUnit>(list.scrollView).OrderBy(r => -r.transform.localPosition.y).Select(r => r.textToPort.text).ToArray();
        Assert.Equal(by_arrival.OrderBy(x => x, StringComparer.Ordinal), by_arrival);
        list.OnChangeSortOrder();
        Assert.Equal(by_arrival.Reverse(), Rows<LongTermContractListUnit>(list.scrollView).OrderBy(r => -r.transform.localPosition.y).Select(r => r.textToPort.text));
        Assert.Equal(1, PlayerPrefs.GetInt("SAVE_ALL_LONG_CONTRACT_TYPE"));

        // Tab 3 shows contract 3 alone, to port 3, with one ship because Tern's route covers it.
        // Its detail lists Tern and "Waiting to start", and the ship row opens Tern's ship detail.
        list.SelectedShipType(3);
        LongTermContractListUnit row = Rows<LongTermContractListUnit>(list.scrollView).Single();
        Assert.Equal(g.gl.PortInfo[3].name, row.textToPort.text);
        Assert.Equal("1", row.textShipNum.text);
        row.OnSelectUnit();
        Game.RunUntil(() => g.long_term_contract_detail_vc != null);
        Assert.Equal("Tern", Rows<LongTermContractDetailUnit>(g.long_term_contract_detail_vc.scrollView).Single().textShipName.text);
        Assert.Equal("Waiting to start", g.long_term_contract_detail_vc.textProcessTime.text);
        Rows<LongTermContractDetailUnit>(g.long_term_contract_detail_vc.scrollView).Single().OnSelectUnit();
        Assert.Equal("Tern", g.ship_detail1_vc.textName.text);
        g.ship_detail1_vc.OnClose();
        g.long_term_contract_detail_vc.OnClose();

        // Tab 4 shows the status-2 contract with a delete button. Deleting it leaves two contracts
        // and removes client alarms whose arg[0] is 2; once the request arrives, the server's
        // contract and alarm go too.
        list.SelectedShipType(4);
        row = Rows<LongTermContractListUnit>(list.scrollView).Single();
        Assert.True(row.buttonDelete.gameObject.activeSelf);
        row.OnDeleteUnit();
        Assert.Equal(2, g.gl.UserLongContractNum);
        Assert.DoesNotContain(g.gl.Alarm, a => a.arg[0] == 2);
        Assert.Empty(Rows<LongTermContractListUnit>(list.scrollView));
        Game.RunUntil(() => company.LongContracts.Count == 2);
        Assert.DoesNotContain(company.Alarms, a => a.Arg0 == 2);
        Assert.Empty(Player.Errors);
    }

    // A contract year ends unfulfilled: waiting (0) pays 30 % of the year's fare; running (1) twice the fare's share of the
    // weight not carried (here 18 of 30 kt); the contract fails (3) with its alarm, and the server takes its delete.
    [Theory]
    [InlineData(0, 210000, 2, "The contract was not started in time.")]
    [InlineData(1, 840000, 4, "Year 1: not enough cargo was shipped.")]
    public void AContractYearEndingUnfulfilledFailsWithItsPenaltyAndAlarm(int status, int penalty, int alarm, string message)
    {
        // The contract's times are set so that up to 20 seconds of play reach the end of its year.
        // For status 0 the penalty is 30% of 700,000, or 210,000. For status 1, 30,000 − 12,000 =
        // 18,000 t were not carried; 700,000 × 18,000 / 30,000 = 420,000, doubled to 840,000.
        Company company = StartWith(c => c.LongContracts.Add(new LongContract { Idx = 4, From = 2, To = 3, Item = 75, Status = status, Period = 2, WeightYear = 30000,
            FareYear = 700000, ContractTime = 2019010200, StartTime = 2019010200, CurrentPeriod = status, CompleteWeight = 12000 }));
        long cash = g.gl.User.company_cash;

        g.game_timer.OnPlayPause();
        Game.RunUntil(() => Game.View<LongTermContractAlarmVC>() != null, 20f);
        Assert.Equal(message + "\nPenalty : " + Currency.currencyS(penalty), Game.View<LongTermContractAlarmVC>().textMessage.text);
        // Cash drops by the penalty, the contract turns to status 3, and an alarm carries the
        // case's message index with arg[0] 4, the contract's Idx.
        Assert.Equal(cash - penalty, g.gl.User.company_cash);
        Assert.Equal(3, g.gl.UserLongContract[0].status);
        Assert.Contains(g.gl.Alarm, a => a.msg_index == alarm && a.arg[0] == 4);
        Game.View<LongTermContractAlarmVC>().OnClose();
        // The failed contract is the only row, and its delete must reach the server.
        g.game_main_vc.OnTouchBottomButton(0);
        Game.RunUntil(() => g.long_term_contract_list_vc != null);
        Rows<LongTermContractListUnit>(g.long_term_contract_list_vc.scrollView).Single().OnDeleteUnit();
        Game.RunUntil(() => company.LongContracts.Count == 0);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void ABidReachingItsEndShowsTheResultAndAWonBidBecomesAContractWaitingToStartWarnedOfNineMonthsOn()
    {
        // The server clock is fixed, and BidEndTime lies four seconds after it. A second
        // registration on a new device creates the bidder, and both companies hold auction Idx 9
        // at different prices, with two winners allowed.
        DateTime now = new DateTime(2026, 3, 1, 10, 0, 56);
        Game.Start(new ServerSettings { Clock = () => now });
        Game.Register("Rival Line");
        Game.RunUntilScene("GameMain", 120f);
        Company rival = Company();
        Game.NewDevice();
        Game.Register("Bidder Line");
        Game.RunUntilScene("GameMain");
        Company company = Company();
        rival.Bids.Add(new Bid { Idx = 9, From = 0, To = 3, Item = 75, Period = 2, WeightYear = 30000, BidPrice = 500000, WinCompanyNum = 2, EarnExp = 30 });
        company.Bids.Add(new Bid { Idx = 9, From = 0, To = 3, Item = 75, Period = 2, WeightYear = 30000, BidPrice = 600000, WinCompanyNum = 2, EarnExp = 30,
            MaxBidPrice = 900000, BidEndTime = 20260301100100 });
        Game.Restart();
        Game.RunUntil(() => g.game_main_vc != null && g.gl.ContractBidNum == 1);
        g.gl.CurrentTime = 2020022068; // the result comes in the afternoon
        // Bottom button 5 opens the bidding list. The wait lasts until the row's countdown is
        // under ten seconds, which its "00:00:0" prefix shows.
        g.game_main_vc.OnTouchBottomButton(5);
        Game.RunUntil(() => g.bidding_list_vc?.scrollView.rectTrScrollLayer.GetComponentInChildren<BiddingListUnit>()?.textBid.text.Contains("00:00:0") == true);
        g.bidding_list_vc.OnSelectBid(0);
        Game.RunUntil(() => g.bidding_detail_vc != null);
        Assert.Equal("Cargo 75  30,000 ton / year  2 year", g.bidding_detail_vc.textContract.text);
        // When the end passes, the result lists both bidders as winners with their prices. The won
        // bid becomes a waiting contract at the bid fare of 600,000, with Idx and ContractTime the
        // same on the client and the server, and the other company also gains a contract.
        Game.RunUntil(() => Game.View<ContractBiddingResultVC>() != null, 15f);
        ContractBiddingResultVC result = Game.View<ContractBiddingResultVC>();
        Assert.Equal("Bidders: 2", result.textBidders.text);
        Assert.Equal("Winners:\nRival Line $" + Currency.currency(500000) + "\nBidder Line $" + Currency.currency(600000), result.textWinners.text);
        Assert.Equal(1, g.gl.ContractBid[0].win);
        Assert.Equal(1, g.gl.UserLongContractNum);
        Assert.Equal((int)LONG_CONTRACT_STATUS.WAITING_FOR_START, g.gl.UserLongContract[0].status);
        Assert.Equal(600000, g.gl.UserLongContract[0].fare_year);
        LongContract made = company.LongContracts.Single();
        Assert.Equal(g.gl.UserLongContract[0].idx, made.Idx);
        Assert.Equal(g.gl.UserLongContract[0].contract_time, made.ContractTime);
        Assert.Single(rival.LongContracts);
        // Both the list row and the detail must then read "Won".
        Assert.EndsWith("Won", Rows<BiddingListUnit>(g.bidding_list_vc.scrollView).Single().textBid.text);
        Game.RunUntil(() => g.bidding_detail_vc.textTime.text == "Won", 2f);
        result.OnClose();
        // The clock is set one tick before the end of the day nine months after the result's day.
        // Running it turns to the next day's ...00 and raises the warning that the contract has
        // not started.
        g.gl.CurrentTime = 2020111999;
        g.game_timer.OnPlayPause();
        Game.RunUntil(() => Game.View<LongTermContractAlarmVC>() != null, 10f);
        Assert.Equal(2020112000, g.gl.CurrentTime);
        Assert.StartsWith("The contract has not started yet.", Game.View<LongTermContractAlarmVC>().textMessage.text);
        Assert.Empty(Player.Errors);
    }

    // As PortVC's auction button: the port's long-term contract auctions.
    static PortLongContractListVC OpenAuctions()
    {
        // Presses the port's auction button. The wait for a non-empty title covers the list being
        // filled after opening.
        g.port_vc.OnPortLongContractList();
        Game.RunUntil(() => Game.View<PortLongContractListVC>()?.textTitle.text.Length > 0);
        return Game.View<PortLongContractListVC>();
    }

    static void Bid(PortLongContractListVC auctions, int row, int price)
    {
        // Writes the price into the field the view reads, presses the row's bid button and waits
        // until the connecting box is gone, so the server has answered.
        auctions.textBidPrice.text = price.ToString();
        auctions.OnBid(row);
        Game.RunUntil(() => GameObject.Find("ConnectingVC(Clone)") == null);
    }

    [Fact]
    public void BiddingOnThePortsAuctionsListsTheBidsAndAFareAboveTheMaximumIsRefused()
    {
        Game.Start();
        Game.Register("Harbour Line");
        Game.RunUntilScene("GameMain", 120f);
        Company company = Company();
        GoPort(company.MainPort);
        PortLongContractListVC auctions = OpenAuctions();
        PortLongContractListUnit[] rows = Rows<PortLongContractListUnit>(auctions.scrollView);
        // There is one auction row per long-term contract counted on the port screen, and the
        // first row's text lists its cargo, destination, yearly weight, period and maximum fare.
        Assert.Equal(g.port_vc.textLongContractNum.text, rows.Length.ToString());
        Global.long_contract_list first = auctions.GetContract(0), second = auctions.GetContract(1), third = auctions.GetContract(2);
        Assert.StartsWith(string.Format("0. Cargo {0} > {1}  {2} ton / year  {3} year  Maximum fare ${4}", first.item, g.gl.PortInfo[first.port_to].name,
            Currency.currency(first.weight_year), first.period, Currency.currency(first.max_bid_price)), rows[0].textContract.text);

        // Bids at the maximum and at 1000 are accepted, while one over the maximum is refused with
        // the range message, so only two bids reach the server.
        Bid(auctions, 0, first.max_bid_price);
        Bid(auctions, 1, 1000);
        Bid(auctions, 2, third.max_bid_price + 1);
        Assert.Equal("Bid a fare from $1 up to the auction's maximum fare.", Game.Message());
        Assert.Equal(new[] { first.idx, second.idx }, company.Bids.Select(b => b.Idx));
        Assert.Equal(new[] { first.max_bid_price, 1000 }, company.Bids.Select(b => b.BidPrice));
        Assert.Equal(2, g.gl.ContractBidNum);
        // The second bid shows a bid_count of 1, and its auction row ends with the bid.
        Assert.Equal(1, g.gl.ContractBid[1].bid_count);
        Assert.EndsWith("Your bid $1,000", rows[1].textContract.text);
        Game.View<MessageVC>().OnOk();
        auctions.OnClose();

        // From the port, the bidding list shows both bids, with the second row leading with "1.
        // Busan >" and its destination. Its detail shows the bid against the maximum with one
        // bidder, a countdown under two minutes and a time that changes within two seconds.
        g.port_vc.OnBiddingList();
        Game.RunUntil(() => g.bidding_list_vc != null);
        BiddingListUnit[] bids = Rows<BiddingListUnit>(g.bidding_list_vc.scrollView);
        Assert.Equal(2, bids.Length);
        Assert.StartsWith("1. Busan > " + g.gl.PortInfo[second.port_to].name, bids[1].textBid.text);
        bids[1].OnSelectUnit();
        Game.RunUntil(() => g.bidding_detail_vc != null);
        Assert.Equal(string.Format("Your bid $1,000 / ${0}  Bidders: 1", Currency.currency(second.max_bid_price)), g.bidding_detail_vc.textBid.text);
        Assert.Matches(@"^00:0[01]:\d\d$", g.bidding_detail_vc.textTime.text);
        string time = g.bidding_detail_vc.textTime.text;
        Game.RunUntil(() => g.bidding_detail_vc.textTime.text != time, 2f);
        g.bidding_detail_vc.OnClose();
        g.bidding_list_vc.OnClose();

        // The main screen's bidding badge reads 2.
        g.port_vc.OnGameMain();
        Game.RunUntil(() => g.game_main_vc != null);
        Assert.Equal("2", g.game_main_vc.objBiddingNumBg.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Empty(Player.Errors);
    }

    // One bid a company on an auction; a contract failing unstarted blocks bidding for six months.
    [Fact]
    public void AnAuctionTakesOneBidACompanyAndAFailedContractBlocksBidding()
    {
        // A waiting contract with an old ContractTime fails unstarted once the clock runs.
        Company company = StartWith(c => c.LongContracts.Add(new LongContract { Idx = 4, From = 2, To = 3, Item = 75, Status = 0, Period = 2,
            WeightYear = 30000, FareYear = 700000, ContractTime = 2019010200 }));
        GoPort(0);
        PortLongContractListVC auctions = OpenAuctions();
        // A second bid on the same row is refused, and the server keeps the first price of 1000.
        Bid(auctions, 0, 1000);
        Bid(auctions, 0, 900);
        Assert.Equal("You have already bid on this contract.", Game.Message());
        Assert.Equal(1000, company.Bids.Single().BidPrice);
        Assert.Equal(1, g.gl.ContractBidNum);
        Game.View<MessageVC>().OnOk();
        g.port_vc.OnGameMain();
        Game.RunUntil(() => g.game_main_vc != null);

        // After the contract fails, a bid on another row is refused. The date in the message is
        // six months after the failing year's end, a year after ContractTime.
        g.game_timer.OnPlayPause();
        Game.RunUntil(() => Game.View<LongTermContractAlarmVC>() != null, 20f);
        Game.View<LongTermContractAlarmVC>().OnClose();
        GoPort(0);
        Bid(OpenAuctions(), 1, 1000);
        Assert.Equal("After a failed contract you cannot bid until 2020.07.02.", Game.Message());
        Assert.Single(company.Bids);
        Assert.Empty(Player.Errors);
    }

    // As PortVC's regular route button: the view for the selected ship.
    static RegularOperationConfigurationVC OpenRoute()
    {
        // Presses PortVC's regular route button and waits for the view to exist.
        g.port_vc.OnRegularOperation();
        Game.RunUntil(() => g.regular_operation_vc != null);
        return g.regular_operation_vc;
    }

    // Taps the row of a contract (row i shows longTermContractList[i]).
    static void Pick(RegularOperationConfigurationVC route, int contract_idx)
    {
        // Finds the row whose entry in longTermContractList points at the contract with the given
        // Idx; Single throws if no row or more than one row matches.
        RegularOperationConfigurationUnit[] rows = Rows<RegularOperationConfigurationUnit>(route.scrollView);
        rows[Enumerable.Range(0, rows.Length).Single(i => g.gl.UserLongContract[route.longTermContractList[i]].idx == contract_idx)].OnSelectUnit();
    }

    [Fact]
    public void RegularRouteIsBuiltFromMatchingContractsThenStartedChangedAndCancelled()
    {
        Company company = StartWith(c =>
        {
            c.LongContracts.Add(new LongContract { Idx = 1, From = 0, To = 2, Item = 75, Status = 0, Period = 2, WeightYear = 30000, FareYear = 700000, ContractTime = 2019120100 });
            c.LongContracts.Add(new LongContract { Idx = 2, From = 2, To = 3, Item = 80, Status = 1, Period = 2, WeightYear = 20000, FareYear = 500000, StartTime = 2019100100, CurrentPeriod = 1 });
            c.LongContracts.Add(new LongContract { Idx = 3, From = 1, To = 2, Item = 35, Status = 0, Period = 2, WeightYear = 20000, FareYear = 500000, ContractTime = 2019120100 });
        });
        // tern is the server's record, read again after each request to see what reached the
        // server.
        ServerShip tern = company.Ships[0];
        GoPort(0);
        g.game_timer.StopTimer(0); // the ship stays in port (a route's speed is sent only then)
        RegularOperationConfigurationVC route = OpenRoute();
        Assert.False(g.port_vc._PortInfo.activeSelf);
        // Two contracts are offered, and the confirm button stays hidden until one is picked.
        Assert.Equal(2, Rows<RegularOperationConfigurationUnit>(route.scrollView).Length);
        Assert.False(route.buttonConfirm.gameObject.activeSelf);

        // Contract 1 runs from port 0 to 2, so A is Busan and B is Shanghai. Sailing days are the
        // route distance divided by 16 knots to give hours, then by 24, shown to one decimal.
        Pick(route, 1);
        Assert.Equal("Busan", route.textPortA.text);
        Assert.Equal("Shanghai", route.textPortB.text);
        float days = g.gl.RouteDistance[0, 2] / (16 * 1.0f) / 24;
        Assert.Equal(string.Format("{0} nm", Currency.currency((int)g.gl.RouteDistance[0, 2])), route.textDistanceAToB.text);
        Assert.Equal(string.Format("{0:f1} day", days), route.textSailingDayAToB.text);
        // Slider value 4 shows 18.4 kn and reveals confirm. OK sends Regular 1, route slots 0, 2,
        // -1 and Speed 4 to the server, and the ship panel names the route.
        route.sliderSpeed.value = 4;
        route.OnSetShipSpeed();
        Assert.Equal("18.4 kn", route.textSpeed.text);
        Assert.True(route.buttonConfirm.gameObject.activeSelf);
        route.OnOk();
        Game.RunUntil(() => g.regular_operation_vc == null);
        Assert.Equal(1, tern.Regular);
        Assert.Equal(new[] { 0, 2, -1 }, tern.Port.Skip(2));
        Assert.Equal(4, tern.Speed);
        Assert.Equal(1, g.gl.UserShip[0].regular_operation);
        Assert.Equal("Regular route: Busan - Shanghai", g.port_vc._ShipInfo.textOperation.text);
        Assert.True(g.port_vc._PortInfo.activeSelf);

        // Picking contract 2, from port 2 to 3, adds Ningbo as port C, giving route slots 0, 2, 3
        // on both sides.
        route = OpenRoute();
        Pick(route, 2);
        Assert.Equal("Ningbo", route.textPortC.text);
        route.OnOk();
        Game.RunUntil(() => g.regular_operation_vc == null);
        Assert.Equal(new[] { 0, 2, 3 }, tern.Port.Skip(2));
        Assert.Equal(3, g.gl.UserShip[0].port[4]);

        // the view-only map shows the route; stop at next port and a new speed (sent on closing) reach the server
        route = OpenRoute();
        // The view-only map lists the three route ports in order.
        route.OnSetRoute();
        Game.RunUntil(() => Game.View<WorldMapVC>()?.textPortName[2].text == "Ningbo");
        Assert.Equal(new[] { "Busan", "Shanghai" }, Game.View<WorldMapVC>().textPortName.Take(2).Select(t => t.text));
        Game.View<WorldMapVC>().OnClose();
        // Stop at next port sets next_port_stop_time on the client and NextPortStop on the server.
        // The new speed of 2 reaches the server only when the view closes.
        route.OnStopNextPort();
        Game.RunUntil(() => g.gl.UserShip[0].next_port_stop_time > 0);
        Assert.True(tern.NextPortStop > 0);
        route.sliderSpeed.value = 2;
        route.OnSetShipSpeed();
        route.OnClose();
        Game.RunUntil(() => g.regular_operation_vc == null);
        Assert.Equal(2, tern.Speed);
        Assert.Equal(2, g.gl.UserShip[0].speed);

        // Reset followed by OK clears the route: Regular 0 and all three slots back to -1.
        route = OpenRoute();
        route.OnResetRoute();
        route.OnOk();
        Game.RunUntil(() => g.regular_operation_vc == null);
        Assert.Equal(0, tern.Regular);
        Assert.Equal(new[] { -1, -1, -1 }, tern.Port.Skip(2));
        Assert.Equal(0, g.gl.UserShip[0].regular_operation);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void SellingTheSelectedShipPaysItsValueRemovesItAndItsLifetimeAlarms()
    {
        Company company = StartWith(c =>
        {
            // Gull of model 5 joins Tern. Alarms 8 and 9 with message 7 refer to ships 1 and 2
            // through Arg0.
            c.Ships.Add(Ship(2, 5, "Gull", c.MainPort));
            c.Alarms.Add(new Alarm { Idx = 8, Msg = 7, Arg0 = 1, Date = 20191201 });
            c.Alarms.Add(new Alarm { Idx = 9, Msg = 7, Arg0 = 2, Date = 20191201 });
        });
        long cash = company.Cash, value = company.Value;
        GoPort(company.MainPort);
        // Tern's model object sits in slot 3 of the port manager's ships, which is its type.
        Assert.Equal("Ship_14(Clone)", g.port_vc._PortManager._Ships[3].name);

        // The sale price of 11,120,000 is 80% of Tern's value of 13,900,000. Cash rises by the
        // price, and company value changes by the price less the ship's value.
        g.port_vc.OnSellShip();
        Game.RunUntil(() => Game.View<SellShipConfirmVC>()?.textPrice.text.Length > 0);
        SellShipConfirmVC sell = Game.View<SellShipConfirmVC>();
        Assert.Equal(Currency.currencyS(11120000), sell.textPrice.text);
        sell.OnYes();
        Game.RunUntil(() => Game.View<SellShipConfirmVC>() == null);
        Assert.Equal(cash + 11120000, company.Cash);
        Assert.Equal(value - 13900000 + 11120000, company.Value);
        // Gull remains; Tern's alarm 8 is removed and alarm 9 stays. Client cash, value, money
        // text and ship count follow the sale, and UserShipArrayIndex[2] now maps Gull to index 0.
        Assert.Equal("Gull", company.Ships.Single().Name);
        Assert.Equal(new long[] { 9 }, company.Alarms.Select(a => a.Idx));
        Assert.Equal(cash + 11120000, g.gl.User.company_cash);
        Assert.Equal(company.Value, g.gl.User.company_value);
        Assert.Equal("$" + Currency.currency(cash + 11120000), g.money_vc.textCash.text);
        Assert.Equal(1, g.gl.User.ship_num);
        Assert.Equal(0, g.gl.UserShipArrayIndex[2]);
        Assert.DoesNotContain(g.gl.Alarm, a => a.msg_index == 7 && a.arg[0] == 1);
        // The selection moves to Gull with type 1. After a frame its model sits in slot 1 and slot
        // 3 is empty.
        Assert.Equal(0, g.gl.SelectedShipIdx);
        Assert.Equal("Gull", g.port_vc._ShipInfo.textShipName.text);
        Assert.Equal(1, g.port_vc.selected_ship_type);
        Player.Frame();
        Assert.Equal("Ship_5(Clone)", g.port_vc._PortManager._Ships[1].name);
        Assert.True(g.port_vc._PortManager._Ships[3] == null);
        Assert.Empty(Player.Errors);
    }

    // The route sort gives each contract its own row (here three routes with no common port), in the
    // contract list and in the route view alike.
    [Fact]
    public void SortingByRouteGivesEveryContractItsOwnRow()
    {
        StartWith(c =>
        {
            // Three routes with no port in common, each a separate contract.
            int[,] routes = { { 0, 1 }, { 2, 3 }, { 4, 5 } };
            for (int i = 0; i < 3; i++)
                c.LongContracts.Add(new LongContract { Idx = i + 1, From = routes[i, 0], To = routes[i, 1], Item = 75, Status = 0, Period = 2, WeightYear = 30000, ContractTime = 2019120100 });
        });
        // The stored list type is reset before opening. Sort key 0 gives three rows, Incheon,
        // Ningbo and Qingdao, for the destination ports 1, 3 and 5.
        PlayerPrefs.SetInt("SAVE_ALL_LONG_CONTRACT_TYPE", 0);
        g.game_main_vc.OnTouchBottomButton(0);
        Game.RunUntil(() => g.long_term_contract_list_vc != null);
        g.long_term_contract_list_vc.OnChangeSortBy(0);
        Assert.Equal(new[] { "Incheon", "Ningbo", "Qingdao" },
            Rows<LongTermContractListUnit>(g.long_term_contract_list_vc.scrollView).OrderBy(r => -r.transform.localPosition.y).Select(r => r.textToPort.text));
        g.long_term_contract_list_vc.OnClose();

        // In the route view the rows stand 14 apart, one for each contract.
        GoPort(0);
        RegularOperationConfigurationVC route = OpenRoute();
        Assert.Equal(new float[] { 0, -14, -28 }, Rows<RegularOperationConfigurationUnit>(route.scrollView).Select(r => r.transform.localPosition.y).OrderByDescending(y => y));
    }

    // The route view lists the contracts of the ship's type, all or only those waiting; cargo that needs an upgrade
    // the ship lacks gives message 36 and leaves the route unset.
    [Theory]
    [InlineData(0, false)]
    [InlineData(1000, true)]
    public void RouteViewListsTheShipTypesContractsAndRefrigeratedCargoNeedsItsUpgrade(int upgrade, bool taken)
    {
        StartWith(c =>
        {
            // Gull replaces Tern as ship 1, with the case's upgrade value.
            c.Ships[0] = Ship(1, 5, "Gull", c.MainPort);
            c.Ships[0].Upgrade = upgrade;
            c.LongContracts.Add(new LongContract { Idx = 1, From = 0, To = 2, Item = 55, Status = 0, Period = 2, WeightYear = 30000, ContractTime = 2019120100 });
            c.LongContracts.Add(new LongContract { Idx = 2, From = 0, To = 3, Item = 40, Status = 1, Period = 2, WeightYear = 30000, StartTime = 2019100100, CurrentPeriod = 1 });
            c.LongContracts.Add(new LongContract { Idx = 3, From = 0, To = 2, Item = 75, Status = 0, Period = 2, WeightYear = 30000, ContractTime = 2019120100 });
        });
        GoPort(0);
        RegularOperationConfigurationVC route = OpenRoute();
        // Two contracts of the ship's type are listed, and OnContractState narrows them to one.
        Assert.Equal(2, Rows<RegularOperationConfigurationUnit>(route.scrollView).Length);
        route.OnContractState();
        Assert.Single(Rows<RegularOperationConfigurationUnit>(route.scrollView));

        // Picking contract 1, with item 55, sets temp_port_a to its port 0 only with upgrade 1000.
        // Without it the message shows and temp_port_a stays -1.
        Pick(route, 1);
        Assert.Equal(taken ? 0 : -1, route.temp_port_a);
        Assert.Equal(taken, Game.View<MessageVC>() == null);
        if (!taken)
            Assert.Equal("This ship needs an upgrade to carry this cargo.", Game.Message());
    }

    // The port's navigate button and the map's destination.
    static WorldMapVC Navigate(int port_to)
    {
        // Opens the map from the ship panel. One frame runs before the destination is touched so
        // that the map is in place.
        g.port_vc._ShipInfo.OnNavigate();
        Game.RunUntil(() => Game.View<WorldMapVC>() != null);
        WorldMapVC map = Game.View<WorldMapVC>();
        Player.Frame();
        map.OnTouchPort(port_to);
        return map;
    }

    // The map's confirm: the ship sails, and the port comes again without the contracts it took.
    static void Depart(WorldMapVC map)
    {
        // Keeps the current PortVC so that the wait can tell the port reloaded after departure
        // from the old one.
        PortVC port = g.port_vc;
        map.OnConfirm();
        Game.RunUntil(() => !ReferenceEquals(g.port_vc, port) && g.port_vc != null && g.port_vc.textPortName.text != "");
    }

    [Fact]
    public void AShipPutToSeaWithPickedContractsSailsToItsPortIsPaidThereAndGoesIntoMaintenance()
    {
        Company company = StartWith(c =>
        {
            c.Ships[0] = Ship(1, 0, "Lark", c.MainPort);
            // Status -1 with an ArrivalTime and an empty tank puts an arrival in the ship action
            // list. Confirming it opens the port with status 0 on both sides.
            c.Ships[0].Status = -1; c.Ships[0].Fuel = 0; c.Ships[0].ArrivalTime = 2019123100;
        });
        ServerShip lark = company.Ships[0];
        g.ship_action_list_vc.OnCofirmUnit();
        Game.RunUntil(() => g.port_vc != null && g.port_vc.textPortName.text != "");
        Assert.Equal(new[] { 0, 0 }, new[] { g.gl.UserShip[0].status, lark.Status });
        // Picks the first offered contract.
        SelectedContractItem item = g.port_vc.trContractItems.GetComponentsInChildren<SelectedContractItem>()[0];
        item.OnPointerDown(null);
        Global.contract_list picked = g.gl.SelectedContractList[0];
        long cash = g.gl.User.company_cash;

        WorldMapVC map = Navigate(picked.port_to);
        // The map shows the route distance to the contract's port.
        Assert.Equal(Currency.currency((int)g.gl.RouteDistance[0, picked.port_to]) + " nm", map.textRouteDistance.text);
        Depart(map);
        // Departure fills the empty tank: 510 units at 400 each plus one pier charge of 4,900. The
        // contract goes on both sides, the route runs from 0 to the destination with the same
        // arrival time, the ship panel closes and the contract leaves the port's list.
        Assert.Equal(cash - 510 * 400 - 4900, g.gl.User.company_cash);
        Assert.Equal(company.Cash, g.gl.User.company_cash);
        Assert.Equal(new[] { picked.idx, picked.item }, new[] { g.gl.UserShip[0].contract_id[0], g.gl.UserShip[0].contract_item[0] });
        Assert.Equal(picked.idx, lark.CId[0]);
        Assert.Equal(new[] { 0, picked.port_to }, lark.Port.Take(2));
        Assert.Equal(lark.ArrivalTime, g.gl.UserShip[0].arrival_time);
        Assert.False(g.port_vc._ShipInfo.gameObject.activeSelf);
        Assert.DoesNotContain(Enumerable.Range(0, g.gl.PortContractNum[0]), i => g.gl.PortContract[0, i].idx == picked.idx);

        g.port_vc.OnGameMain();
        Game.RunUntilScene("GameMain");
        // Two speed steps shorten the voyage. On arrival (status 3) the fare is paid, and
        // experience and trust equal the contract's earnings, so both started at zero. Fuel and
        // maintenance have fallen, and the contract slot is cleared.
        g.game_timer.OnChangeGameSpeed(1);
        g.game_timer.OnChangeGameSpeed(1);
        cash = g.gl.User.company_cash;
        Game.RunUntil(() => g.gl.UserShip[0].status == 3, 60f);
        Assert.Equal(cash + picked.fare, g.gl.User.company_cash);
        Assert.Equal(company.Cash, g.gl.User.company_cash);
        Assert.Equal(new[] { picked.earn_exp, picked.earn_trust }, new[] { g.gl.User.experience, g.gl.User.trust });
        Assert.Equal(new[] { picked.earn_exp, picked.earn_trust }, new[] { company.Experience, company.Trust });
        Assert.True(lark.Fuel < 510 * 100000 && lark.Maintenance < 10000000);
        Assert.Equal(0, g.gl.UserShip[0].contract_item[0]);

        // Confirming the arrival opens its port. Maintenance sets status 2 on both sides and costs
        // cash, and back on the main screen it ends with status 0 and maintenance at 100.
        g.ship_action_list_vc.OnCofirmUnit();
        Game.RunUntil(() => g.port_vc != null && g.port_vc.textPortName.text == g.gl.PortInfo[picked.port_to].name);
        Assert.Equal(0, lark.Status);
        cash = g.gl.User.company_cash;
        g.port_vc._ShipInfo.OnMaintenance();
        Assert.Equal(2, g.gl.UserShip[0].status);
        Game.RunUntil(() => lark.Status == 2);
        Assert.True(g.gl.User.company_cash < cash);
        Assert.Equal(company.Cash, g.gl.User.company_cash);
        g.port_vc.OnGameMain();
        Game.RunUntil(() => g.gl.UserShip[0].status == 0 && lark.Status == 0, 20f);
        Assert.Equal(100f, g.gl.UserShip[0].maintenance);
        Assert.Empty(Player.Errors);
    }

    // Offered for Incheon (1): 3000 t, 6000 t, 500 t of radioactive cargo (item 25, not listed for a ship without a radiation
    // shield) and six of 500 t; 500 t for Shanghai. The 8000 t ship takes the first contract and five small ones (six slots); it pays the fuel to fill its tank (less 10 % with its own fuel tank
    // there) and two days at the pier. Entering the port anchored (0) the arrived ship and the one delivered there, not the
    // one delivered elsewhere.
    [Theory]
    [InlineData(0, 164000)]
    [InlineData(1, 147600)]
    public void TheDepartureLoadsPickedContractsForItsPortWithinDwtAndSlotsAndPaysFuelAndDocking(int fuel_tank, int fuel_cost)
    {
        Company company = StartWith(c =>
        {
            c.Ships[0] = Ship(1, 0, "Lark", 0);
            // Lark has arrived (status 3) with 100 units of fuel. Gull in port 0 and Tern in port
            // 1 start at -1, and entering port 0 turns both ships there to 0 while Tern stays -1.
            c.Ships[0].Status = 3; c.Ships[0].Fuel = 100 * 100000; c.Ships[0].ArrivalTime = 2019123000;
            c.Ships.Add(Ship(2, 0, "Gull", 0));
            c.Ships.Add(Ship(3, 0, "Tern", 1));
            c.Ships[1].Status = c.Ships[2].Status = -1;
            // In the second case a branch with a fuel tank at port 0 lowers the fuel price.
            if (fuel_tank == 1) c.Ports.Add(new UserPort { Port = 0, Branch = 1, FuelTank = 1 });
        });
        GoPort(0);
        Assert.Equal(new[] { 0, 0, -1 }, g.gl.UserShip.Take(3).Select(s => s.status));
        Assert.Equal(new[] { 0, 0, -1 }, company.Ships.Select(s => s.Status));

        // Each offer row holds weight, destination port and item. The client contract and the
        // server row are written alike with Idx 900 + i, fare 1000 and deadline 10.
        int[,] offers = { { 3000, 1, 9 }, { 500, 2, 9 }, { 6000, 1, 9 }, { 500, 1, 25 }, { 500, 1, 9 }, { 500, 1, 9 }, { 500, 1, 9 }, { 500, 1, 9 }, { 500, 1, 9 }, { 500, 1, 9 } };
        company.PortContracts.Clear();
        for (int i = 0; i < offers.GetLength(0); i++)
        {
            g.gl.PortContract[0, i] = new Global.contract_list { idx = 900 + i, item = offers[i, 2], weight = offers[i, 0], fare = 1000, port_from = 0, port_to = offers[i, 1], earn_trust = 1, earn_exp = 2, deadline = 10 };
            company.PortContracts.Add(new[] { 0, 900 + i, offers[i, 2], offers[i, 0], 1000, offers[i, 1], 1, 2, 10, 1, 0 });
        }
        g.gl.PortContractNum[0] = offers.GetLength(0);
        // setDefault rebuilds the item list, in which offer 3 is not listed.
        g.port_vc.setDefault();
        Assert.Null(g.port_vc.trContractItems.Find("3"));
        // All listed offers are clicked. Departing to port 1 takes 900 (3,000 t), skips 901 (for
        // port 2) and 902 (6,000 t would make 9,000 t over 8,000), takes 904–908 and leaves 909
        // with all six slots full. The load is 3,000 + 5 × 500 = 5,500.
        for (int i = 0; i < offers.GetLength(0); i++)
            if (i != 3) g.port_vc.OnItems(i);
        long cash = g.gl.User.company_cash;

        Depart(Navigate(1));
        int[] taken = { 900, 904, 905, 906, 907, 908 };
        Assert.Equal(6, g.gl.UserShip[0].contract_num);
        Assert.Equal(taken, g.gl.UserShip[0].contract_id);
        Assert.Equal(taken, company.Ships[0].CId);
        Assert.Equal(new[] { 5500, 5500 }, new[] { g.gl.UserShip[0].loads, company.Ships[0].Loads });
        // A 10-day deadline from the departure day gives contract_deadline ...011100, and
        // TakenContracts records each taken Idx with that day.
        Assert.Equal(2020011100, g.gl.UserShip[0].contract_deadline[0]);
        Assert.Equal(taken.Select(id => (20200101, id)), Game.World.TakenContracts.OrderBy(x => x.Item2));
        // Filling from 100 to 510 units costs 410 × 400 = 164,000, or 147,600 at 90% with the
        // branch's tank, plus two pier days at 4,900.
        Assert.Equal(cash - fuel_cost - 2 * 4900, g.gl.User.company_cash);
        Assert.Equal(company.Cash, g.gl.User.company_cash);
        Assert.Equal(510 * 100000, g.gl.UserShip[0].int_fuel_level);
        Assert.Empty(Player.Errors);
    }

    // With the server's tutorial option a new company goes through the tutorial: the shipyard's rush order, the deployment
    // at its main port, the first voyage from there and its arrival.
    [Fact]
    public void TheTutorialLeadsANewCompanyThroughItsFirstShipAndVoyageToItsEnd()
    {
        Game.Start(new ServerSettings { Tutorial = true });
        Game.Register("Pilot Line");
        Game.RunUntil(() => g.tutorial_mgr != null && g.game_main_vc != null, 120f);
        Assert.Equal(0, g.gl.TutorialIdx);
        // updateNextTutorial moves on from step 0, and the shipyard button leads to step 16.
        // Buying and confirming the message reaches step 20.
        g.tutorial_mgr.updateNextTutorial();
        g.game_main_vc.OnTouchBottomButton(1);
        Game.RunUntil(() => g.gl.TutorialIdx == 16);
        g.buy_ship_vc.OnBuy();
        g.buy_ship_vc.OnConfirmBuy(1);
        Game.RunUntil(() => Game.View<MessageVC>() != null);
        Game.View<MessageVC>().OnOk();
        Assert.Equal(20, g.gl.TutorialIdx);
        // The map from the shipyard brings the deployment action at step 22. Confirming it reaches
        // step 24, and choosing the main port and confirming opens the port at step 26.
        g.buy_ship_vc.OnWorldMap();
        Game.RunUntil(() => g.gl.TutorialIdx == 22 && g.ship_action_list_vc.IsActionExist());
        g.ship_action_list_vc.OnCofirmUnit();
        Game.RunUntil(() => g.gl.TutorialIdx == 24);
        Game.View<WorldMapVC>().OnTouchPort(g.gl.User.main_port);
        Game.View<WorldMapVC>().OnConfirm();
        Game.RunUntil(() => g.port_vc != null && g.port_vc.textPortName.text != "");
        Assert.Equal(26, g.gl.TutorialIdx);

        // Picking the first contract and departing to its port reaches step 56, and the main
        // screen reaches 58. Two speed steps then run the voyage to arrival at step 64, with the
        // closing message.
        g.port_vc.OnItems(0);
        Depart(Navigate(g.gl.SelectedContractList[0].port_to));
        Assert.Equal(56, g.gl.TutorialIdx);
        g.port_vc.OnGameMain();
        Game.RunUntil(() => g.gl.TutorialIdx == 58);
        g.game_timer.OnChangeGameSpeed(1);
        g.game_timer.OnChangeGameSpeed(1);
        Game.RunUntil(() => g.gl.TutorialIdx == 64, 60f);
        Assert.Equal("Your ship has arrived. The tutorial is over. Good luck!", g.tutorial_mgr.textMessage.text);
        // Confirming the arrival and leaving its port ends the tutorial: the manager is destroyed,
        // the client flags are set, and the server record follows.
        g.ship_action_list_vc.OnCofirmUnit();
        Game.RunUntil(() => g.port_vc != null && g.port_vc.textPortName.text != "");
        g.port_vc.OnGameMain();
        Game.RunUntil(() => g.tutorial_mgr == null);
        Assert.True(g.gl.TutorialDone && !g.gl.TutorialOn);
        Game.RunUntil(() => Game.World.Companies[0].TutorialDone);
        Assert.Empty(Player.Errors);
    }
}
