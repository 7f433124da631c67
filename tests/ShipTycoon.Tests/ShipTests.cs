/*
 * Xunit tests that drive the game client through the `Game` harness against an in-process server
 * world, then check both sides: the client's globals under `g` and the matching `Company` and
 * `ServerShip` records. Each test starts a fresh player with `NewPlayer`. Ships are written
 * straight into the server company and the client is restarted with `LoadShips`, so it reads them
 * back like a returning player. Frames, touches and message boxes are stepped by hand, so each
 * assertion sees a settled screen. `Player.Errors` is checked at the end of several tests to catch
 * errors logged along the way.
 */
using System.Linq;
using ServerState;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using ServerShip = ServerState.Ship;

// J8, J9, J11, J12, J21: the shipyard, the world map, ship detail, voyages and the NavMesh move.
public class ShipTests
{
    // A new player in GameMain; answers its company on the server.
    static Company NewPlayer(string name)
    {
        Game.Start();
        Game.Register(name);
        Game.RunUntilScene("GameMain");
        // Waits until the client shows the registered company name and the money view exists, so
        // the user data has loaded.
        Game.RunUntil(() => g.gl.User.company_name == name && g.money_vc != null);
        // `Single` throws unless exactly one server company belongs to this user, which ties each
        // test to one account.
        return Game.World.Companies.Single(c => c.UserID == g.gl.UserID);
    }

    // Closes the open message box.
    static void Ok()
    {
        Game.View<MessageVC>().OnOk();
        // Waits for the box to go away so the next step does not hit a stale message view.
        Game.RunUntil(() => Game.View<MessageVC>() == null);
    }

    // The shipyard from the main screen's bottom button.
    static BuyShipVC OpenShipyard()
    {
        // Bottom button 1 is the one that opens the shipyard here.
        g.game_main_vc.OnTouchBottomButton(1);
        Game.RunUntil(() => g.buy_ship_vc != null);
        return g.buy_ship_vc;
    }

    [Fact]
    public void ShipyardBrowsesModelsOrdersNormallyAndUrgentlyThenTheShipIsDelivered()
    {
        Company company = NewPlayer("Yard Line");
        BuyShipVC yard = OpenShipyard();
        Assert.Equal("Shipyard", yard.textTitle.text);
        Assert.Equal("8,000 ton", yard.textDWT.text);
        // The next model page shows the 18,000 ton ship after the first 8,000 ton model.
        yard.OnNext();
        Assert.Equal("18,000 ton", yard.textDWT.text);
        Assert.NotNull(GameObject.Find("ship_1"));

        EventSystem.current.Tap(GameObject.Find("1"));
        // On this page, tapping the item named "1" selects model 5.
        Assert.Equal(5, yard.selected_ship_model);
        // That model needs a license the new player lacks, so buying it only shows a message.
        yard.OnBuy();
        Assert.Contains("license", Game.Message());
        Ok();

        EventSystem.current.Tap(GameObject.Find("0"));
        // The coupon is set on both the client and the server so their counts agree when the order
        // is checked.
        g.gl.User.buy_ship_cost_discount_coupon = company.Coupons[0] = 1;
        yard.OnBuy();
        Assert.True(yard.BuyShipConfirmWindow.activeSelf);
        yard.toggleCoupon.isOn = true;
        yard.OnSetCoupon();
        // The coupon takes 10% off the 6,200,000 base price: 6,200,000 × 0.9 = 5,580,000.
        Assert.Equal("$5,580,000", yard.textConfirmPrice.text);
        // Confirm option 0 is the normal order: a 30-day build, and the ship stays in status -2
        // until delivery.
        yard.OnConfirmBuy(0);
        Assert.Contains("30 days", Game.Message());
        // The starting cash of 50,000,000 minus the discounted price leaves 44,420,000.
        Assert.Equal(50000000 - 5580000, g.gl.User.company_cash);
        Assert.Equal(0, g.gl.User.buy_ship_cost_discount_coupon);
        Assert.Equal(-2, g.gl.UserShip[0].status);
        Assert.Equal(2020013100, g.gl.UserShip[0].arrival_time);
        Assert.Equal(company.Cash, g.gl.User.company_cash);
        Ok();

        // The last coupon is used: the next order has no coupon ticked and pays the full price.
        yard.OnBuy();
        Assert.False(yard.imageCoupon.activeSelf);
        Assert.False(yard.toggleCoupon.isOn);
        Assert.Equal("$6,200,000", yard.textConfirmPrice.text);
        // Confirm option 1 is the urgent order: the ship is ready at once and the server now holds
        // two ships with Idx 1 and 2.
        yard.OnConfirmBuy(1);
        Assert.Contains("ready", Game.Message());
        Assert.Equal(2, company.Ships.Count);
        Assert.Equal(new[] { 1, 2 }, company.Ships.Select(s => s.Idx));
        // The client credit must still match the server after the urgent order.
        Assert.Equal(company.Credit, g.gl.User.credit);
        Assert.Equal(0, g.gl.User.buy_ship_cost_discount_coupon);
        Ok();

        yard.OnWorldMap();
        // The world map's action list must offer the newly delivered ship, which shows under the
        // default name.
        Game.RunUntil(() => g.ship_action_list_vc.IsActionExist());
        Assert.Contains(g.ship_action_list_vc.GetComponentsInChildren<ShipActionListUnit>(), u => u.textShipName.text == "New Ship");
        Assert.Empty(Player.Errors);
    }

    // One frame of the given touches.
    static void Touch(params Touch[] touches)
    {
        Input.SetTouches(touches);
        Player.Frame();
    }

    // A finger down and up on an object, as the host's tap does.
    static void TapOn(GameObject target)
    {
        EventSystem.current.Tap(target);
        // Besides the event-system tap, raw touches begin and end at the object's position, for
        // code that reads `Input` touches directly.
        Touch(new Touch { position = target.transform.position, phase = TouchPhase.Began });
        Touch(new Touch { position = target.transform.position, phase = TouchPhase.Ended });
    }

    [Fact]
    public void DeliveredShipIsDeployedFromTheMapAfterPanZoomAndAPierTooSmall()
    {
        Company company = NewPlayer("Map Line");
        // A ship added on the server only, with an arrival time already due, so the restarted
        // client sees it as delivered.
        company.Ships.Add(new ServerShip { Idx = 1, Model = 5, Name = "Building", Dwt = 14000, ArrivalTime = 2020010100 });
        Game.Restart();
        Game.RunUntil(() => g.ship_action_list_vc != null && g.ship_action_list_vc.IsActionExist());
        // Confirming the delivery entry opens the world map to choose a port for the ship.
        g.ship_action_list_vc.trBackground.GetComponentInChildren<ShipActionListUnit>().buttonConfirm.onClick.Invoke();
        Game.RunUntil(() => Game.View<WorldMapVC>() != null);
        WorldMapVC map = Game.View<WorldMapVC>();
        Player.Frame();
        int open_ports = g.gl.PortInfo.Count(p => p.exist == 1);
        // The map is expected to hold two children for each port whose `exist` is 1.
        Assert.Equal(2 * open_ports, map.trPortContainer.childCount);
        Assert.Equal("Container ship - 14,000 ton", map.textShipInfo.text);

        Touch(new Touch { position = new Vector2(600, 300), phase = TouchPhase.Began });
        // The finger drags right in five 20-pixel steps, from 620 to 700, one frame each.
        for (int i = 0; i < 5; i++) Touch(new Touch { position = new Vector2(620 + 20 * i, 300), phase = TouchPhase.Moved });
        Touch(new Touch { position = new Vector2(700, 300), phase = TouchPhase.Ended });
        float released_at = map.rectTrWorldMap.anchoredPosition.x;
        // After release the map must keep drifting, ending more than 20 pixels past where the
        // finger let go.
        Player.Frames(10);
        Assert.True(map.rectTrWorldMap.anchoredPosition.x > released_at + 20);

        Touch(new Touch { fingerId = 0, position = new Vector2(600, 300), phase = TouchPhase.Began }, new Touch { fingerId = 1, position = new Vector2(700, 300), phase = TouchPhase.Began });
        // The fingers start 100 apart and end 300 apart, and the map scale is expected to reach 6.
        Touch(new Touch { fingerId = 0, position = new Vector2(500, 300), deltaPosition = new Vector2(-100, 0), phase = TouchPhase.Moved },
            new Touch { fingerId = 1, position = new Vector2(800, 300), deltaPosition = new Vector2(100, 0), phase = TouchPhase.Moved });
        Assert.Equal(6f, map.rectTrWorldMap.localScale.x);

        // The first port child's pier is too small for the 14,000 ton ship, so a message appears
        // instead of a selection.
        TapOn(map.trPortContainer.GetChild(0).gameObject);
        Assert.Contains("pier", Game.Message());
        Ok();
        // `Cast<Transform>` enumerates the container's children to find port "1" by name.
        Transform port1 = map.trPortContainer.Cast<Transform>().First(t => t.name == "1");
        TapOn(port1.gameObject);
        Assert.Equal(g.gl.PortInfo[1].name, map.textPortName[1].text);
        Assert.True(map.buttonConfirm.interactable);

        map.OnConfirm();
        // Waits until the port view has loaded and shows a port name.
        Game.RunUntil(() => g.port_vc != null && g.port_vc.textPortName.text != "");
        Assert.Equal(new[] { 0, 0 }, new[] { g.gl.UserShip[0].status, company.Ships[0].Status }); // delivered (-1), anchored in the port
        // The server records port 1 as the ship's current port, and the client selects the same
        // port.
        Assert.Equal(1, company.Ships[0].Port[1]);
        Assert.Equal(1, g.gl.SelectedPortIdx);
    }

    // A free ship of model 0 (tank 510 t, 12.9 t a day) sailing full from port 0 to port 1 with a contract on board.
    static ServerShip SailingShip(int idx, int arrival_time, long fuel_tons)
    {
        // Fuel and `FuelUse` are stored ×100,000, so `FuelUse` 1,290,000 is 12.9 t a day.
        // Maintenance 8,000,000 reads as 80.0.
        ServerShip ship = new ServerShip { Idx = idx, Model = 0, Name = "Sea Lark", Value = 6200000, Dwt = 8000, Loads = 8000, RegularSpeed = 13,
            FuelUse = 1290000, Status = 1, DepartTime = 2020010100, ArrivalTime = arrival_time, Fuel = fuel_tons * 100000, Maintenance = 8000000 };
        ship.Port[0] = 0; ship.Port[1] = 1;
        // Slot 0 holds a contract: item 35, weight 800, bound for port 1, fare 50,000.
        ship.CItem[0] = 35; ship.CWeight[0] = 800; ship.CTo[0] = 1; ship.CFare[0] = 50000;
        return ship;
    }

    // The player logs in again with the company's ships.
    static void LoadShips(Company company, params ServerShip[] ships)
    {
        // The new ships go into the server company, and the restart makes the client load them as
        // at login.
        company.Ships.AddRange(ships);
        Game.Restart();
        // The count is compared with the ships passed in, so the company must hold no ships
        // beforehand.
        Game.RunUntil(() => SceneManager.GetActiveScene().name == "GameMain" && g.gl.User.ship_num == ships.Length);
    }

    // The ship selected on the main screen (as an event or a contract's ship selects it), then its detail.
    static ShipDetail1VC OpenShipDetail(int ship_ary_idx)
    {
        // `ship_ary_idx` is the client's zero-based ship array index, not the server `Idx`.
        g.gm_mgr.ForceToSelectShip(ship_ary_idx);
        g.game_main_vc.OnLoadShipDetail1VC();
        return Game.View<ShipDetail1VC>();
    }

    [Fact]
    public void ShipDetailShowsTheShipRenamesItChangesSpeedAfterTheFuelCheckAndSetsStops()
    {
        ServerShip ship = SailingShip(1, 2020010600, 60), liner = SailingShip(2, 2020010100, 60);
        // The liner is a regular ship anchored in port, with route slots 2 and 3 set to ports 0
        // and 1.
        liner.Regular = 1; liner.Status = 0; liner.Port[2] = 0; liner.Port[3] = 1;
        LoadShips(NewPlayer("Detail Line"), ship, liner);
        // Stops the game timer so passing game time does not change the remaining-days and speed
        // values checked below.
        g.game_timer.StopTimer(0);
        ShipDetail1VC detail = OpenShipDetail(0);
        Assert.Equal(g.gl.PortInfo[0].name + " - " + g.gl.PortInfo[1].name, g.game_main_vc.ship_simple.textRoute.text);
        Assert.Equal("80.0", detail.textMaintenance.text);
        // 60 t on board out of model 0's 510 t tank.
        Assert.Equal("60 / 510 t", detail.textFuel.text);
        Assert.Equal(g.gl.PortInfo[1].name, detail.textPortName[0].text);
        Assert.Equal(g.sub_lang.getString("item_35"), detail.contract_item_pointers[0].textContractItem.text);
        // Only contract slot 0 is filled, so the second pointer stays hidden.
        Assert.False(detail.contract_item_pointers[1].gameObject.activeSelf);
        Assert.Equal("5.0 days", detail.textRemainingDay.text);

        detail.OnChangeShipName();
        Game.View<RegisterNicknameVC>().textNickname.text = "Sea Star";
        Game.View<RegisterNicknameVC>().OnConfirm();
        Game.RunUntil(() => detail.textName.text == "Sea Star");
        // The rename must reach the server record and the client copy alike.
        Assert.Equal("Sea Star", ship.Name);
        Assert.Equal("Sea Star", g.gl.UserShip[0].name);
        detail.OnShowShipStatistics();
        Player.Frame();
        Assert.Equal("Sea Star", Game.View<ShipStatisticsVC>().textName.text);

        detail.sliderSpeed.value = 5;
        detail.OnUpdateSliderSpeed();
        // Speed 5 fails the fuel check, and the slider falls back to 3.
        Assert.Contains("fuel", Game.Message());
        Ok();
        Assert.Equal(3, detail.sliderSpeed.value);
        detail.sliderSpeed.value = 2;
        detail.OnUpdateSliderSpeed();
        // Speed 2 passes. The server then recomputes the arrival time, and the client copies it.
        Game.RunUntil(() => g.gl.UserShip[0].speed == 2);
        Assert.Equal(2, ship.Speed);
        Assert.Equal(ship.ArrivalTime, g.gl.UserShip[0].arrival_time);
        // Dropping the last two digits of the new arrival time must give 20200107.
        Assert.Equal(20200107, ship.ArrivalTime / 100);
        Assert.Empty(Player.Errors);

        detail.OnClose();
        detail = OpenShipDetail(1);
        Assert.Equal(g.gl.PortInfo[1].name, detail.textRegularPortName[1].text);
        Assert.True(detail.buttonStopNextPort.gameObject.activeSelf);
        // Stop-next-port stores a time on the client and the server. Stop-every-port then sets
        // `EveryPortStop` and clears the next-port stop on both.
        detail.OnStopNextPort();
        Game.RunUntil(() => g.gl.UserShip[1].next_port_stop_time > 0);
        Assert.Equal(g.gl.UserShip[1].next_port_stop_time, liner.NextPortStop);
        Assert.True(detail.imageStopNextPortCheck.gameObject.activeSelf);
        detail.OnStopEveryPort();
        Game.RunUntil(() => g.gl.UserShip[1].every_port_stop == 1);
        Assert.Equal(new[] { 0, 1 }, new[] { liner.NextPortStop, liner.EveryPortStop });
        Assert.False(detail.imageStopNextPortCheck.gameObject.activeSelf);
    }

    // A port's place at the height the ship markers sail.
    static Vector3 OnMap(int port)
    {
        Vector3 p = g.gl.PortInfo[port].position;
        // Keeps the port's x and z but uses the markers' fixed y, so distances compare on one
        // plane.
        return new Vector3(p.x, global::Ship.Ship_Pos_Y, p.z);
    }

    [Fact]
    public void TheClockSailsTheShipMarkerTriggersAnEventEndsMaintenanceAndBringsTheShipIn()
    {
        ServerShip storm = SailingShip(1, 2020011000, 100), docked = SailingShip(2, 0, 100), sailing = SailingShip(3, 2020010130, 60);
        // The storm ship has an event of type 1 due during the voyage, with a $12,000 argument
        // that appears as the fee.
        storm.EventType = 1; storm.EventTime = 2020010110; storm.EventArg0 = 12000;
        // The docked ship is in maintenance (status 2) until its `MaintenanceEnd`.
        docked.Status = 2; docked.MaintenanceEnd = 2020010120;
        ServerShip liner = SailingShip(4, 0, 100);
        // The liner is ready to sail on a route set to ports 5, 5, 0, 1 and then -1.
        liner.Regular = 1; liner.Status = 0; liner.NavigateReady = true; liner.Port = new[] { 5, 5, 0, 1, -1 };
        LoadShips(NewPlayer("Voyage Line"), storm, docked, sailing, liner);
        // Markers are taken by child order, which the test expects to follow load order: index 2
        // is the sailing ship and index 3 the liner.
        global::Ship marker = g.gm_mgr.GetComponentsInChildren<global::Ship>()[2], liner_marker = g.gm_mgr.GetComponentsInChildren<global::Ship>()[3];
        Player.Frame();
        // `ToArray` snapshots the positions before the clock runs.
        Vector3[] start = marker.GetClonePosition().ToArray();

        // The clock runs until the storm ship's event puts it in status 4.
        Game.RunUntil(() => g.gl.UserShip[0].status == 4);
        Assert.Equal(4, storm.Status);
        Vector3[] moved = marker.GetClonePosition().ToArray();
        // The marker has two copies, the second lying 267.8 left of the first in x.
        Assert.Equal(2, moved.Length);
        Assert.True(Vector3.Distance(moved[0], OnMap(1)) < Vector3.Distance(start[0], OnMap(1)) - 0.1f);
        Assert.Equal(moved[0].x - 267.8f, moved[1].x, 2);
        Assert.Equal(1, g.gl.UserShip[3].status);
        // By then the liner has set sail (status 1) and moved from port 5 toward port 0.
        Assert.True(Vector3.Distance(liner_marker.GetPosition(), OnMap(0)) < Vector3.Distance(OnMap(5), OnMap(0)) - 0.1f);
        EventVC event_vc = Game.View<EventVC>();
        Assert.Equal("Sea Lark had to pay a hidden fee of $12,000 on the way to " + g.gl.PortInfo[1].name + ". It waits at sea for a while.", event_vc.textMessage.text);
        event_vc.OnClose();

        Game.RunUntil(() => g.gl.UserShip[1].status == 0);
        Assert.Equal(0, docked.Status);
        // When maintenance ends, the ship returns to status 0 with maintenance at 100.
        Assert.Equal(100f, g.gl.UserShip[1].maintenance);
        g.game_timer.OnPlayPause();
        Game.RunUntil(() => g.gl.UserShip[2].status == 3);
        Assert.Equal(3, sailing.Status);
        // After arriving (status 3), fuel, maintenance and lifetime all fall below their starting
        // values, and the client fuel matches the server.
        Assert.True(sailing.Fuel < 60 * 100000 && sailing.Maintenance < 8000000 && sailing.Lifetime < 10000000);
        Assert.Equal(sailing.Fuel, g.gl.UserShip[2].int_fuel_level);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void ShipControllerMoveComputesAStraightPathAndDrawsIt()
    {
        NewPlayer("Path Line");
        ShipController controller = Game.View<ShipController>();
        Player.Frame();
        controller.Move(new Vector3(10, 1, 20), new Vector3(-40, 1, 60));
        Game.RunUntil(() => controller.trCanvas.childCount > 0);
        Assert.Equal("Default", controller.trCanvas.GetChild(0).name);
        // The path has only the two end points as corners, which makes it a straight line.
        Assert.Equal(new[] { new Vector3(10, 1, 20), new Vector3(-40, 1, 60) }, controller.GetComponent<UnityEngine.AI.NavMeshAgent>().path.corners);
        Assert.False(controller.GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped);
    }

    [Fact]
    public void OrdersNeedCashAndCreditAndAThirdShipInTheYardCostsExtraCredit()
    {
        Company company = NewPlayer("Order Line");
        BuyShipVC yard = OpenShipyard();
        g.gl.User.company_cash = 1000;
        yard.OnBuy();
        Assert.Contains("cash", Game.Message());
        Ok();
        // After the cash refusal the confirm price is left empty.
        Assert.Equal("", yard.textConfirmPrice.text);

        g.gl.User.company_cash = company.Cash;
        yard.OnBuy();
        // Credit 19 is too little for an urgent order. Cancelling closes the message without
        // ordering.
        g.gl.User.credit = 19;
        yard.OnConfirmBuy(1);
        Assert.Contains("credit", Game.Message());
        Game.View<MessageVC>().OnCancel();
        Game.RunUntil(() => Game.View<MessageVC>() == null);
        g.gl.User.credit = company.Credit;

        // Two normal orders put two ships under construction.
        for (int i = 0; i < 2; i++)
        {
            yard.OnBuy();
            yard.OnConfirmBuy(0);
            Assert.Contains("30 days", Game.Message());
            Ok();
        }
        yard.OnBuy();
        yard.OnConfirmBuy(0);
        // A third ship in the yard asks for 50 extra credit, and accepting takes it off the server
        // credit.
        Assert.Contains("50 credit", Game.Message());
        int credit = company.Credit;
        Game.View<MessageVC>().OnOk();
        Game.RunUntil(() => g.gl.User.ship_num == 3);
        Assert.Equal(credit - 50, company.Credit);
        Assert.Equal(company.Credit, g.gl.User.credit);
        // All three orders are still being built (status -2).
        Assert.Equal(new[] { -2, -2, -2 }, company.Ships.Select(s => s.Status));
    }

    [Fact]
    public void AnArrivalTheServerHasNotReachedShowsMessage2AndLogsInAgain()
    {
        ServerShip ship = SailingShip(1, 2020010110, 60);
        LoadShips(NewPlayer("Late Line"), ship);
        // The server moves the arrival later after the client has loaded. When the client's copy
        // comes due, it finds the server still has the ship at sea.
        ship.ArrivalTime = 2020010500;
        Assert.Contains("out of step", Game.Message());
        Assert.Equal(1, ship.Status);
        Game.View<MessageVC>().OnOk();
        // Accepting the message goes back to the title scene, and login then reloads the server's
        // arrival time and sailing status.
        Game.RunUntilScene("Title");
        Game.RunUntil(() => SceneManager.GetActiveScene().name == "GameMain" && g.gl.User.ship_num == 1);
        Assert.Equal(2020010500, g.gl.UserShip[0].arrival_time);
        Assert.Equal(1, g.gl.UserShip[0].status);
    }
}
