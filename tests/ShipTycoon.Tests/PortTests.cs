using System;
using System.Linq;
using ServerState;
using ServerShip = ServerState.Ship;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// J14-J16 and J10: the port with its contracts, long-term contracts and their bidding, regular routes, selling a ship.
public class PortTests
{
    static Company Company() { return Game.World.Companies.Single(c => c.UserID == g.gl.UserID); }

    // A company whose ships lie in its main port (0: small, tanker and large piers): a type-3 ship "Tern",
    // then the given ones; logged in again (no bonus the second time) so that the client holds them.
    static Company StartWithShips(params ServerShip[] more)
    {
        Game.Start();
        Game.Register("Harbour Line");
        Game.RunUntilScene("GameMain");
        Company company = Company();
        company.Ships.Add(Ship(1, 14, "Tern", company.MainPort));
        company.Ships.AddRange(more);
        Game.Restart();
        Game.RunUntilScene("GameMain");
        Game.RunUntil(() => g.money_vc != null && g.gl.User.ship_num == company.Ships.Count);
        return company;
    }

    static ServerShip Ship(int idx, int model, string name, int port)
    {
        Model m = Game.World.Models[model];
        return new ServerShip { Idx = idx, Model = model, Name = name, Value = m.Price, Dwt = m.Dwt, RegularSpeed = m.Speed, FuelUse = m.FuelUse,
            Fuel = m.FuelTank, Status = 0, Port = new[] { port, port, -1, -1, -1 } };
    }

    // As GameMainVC.OnGoPort or a ship action: the selected port, then GameManager.GoPort.
    static void GoPort(int port)
    {
        g.gl.SelectedPortIdx = port;
        g.game_mgr.GoPort();
        Game.RunUntilScene("Port");
        Game.RunUntil(() => g.port_vc != null && g.port_vc.textPortName.text != "");
    }

    [Fact]
    public void EnteringAPortShowsItsDataAndContractsAndTappingAnItemPicksIt()
    {
        Company company = StartWithShips();
        GoPort(company.MainPort);
        Assert.Equal(g.gl.PortInfo[company.MainPort].name, g.port_vc.textPortName.text);
        Assert.Equal("$" + Currency.currency(Game.World.Ports[company.MainPort].Value), g.port_vc.textPortValue.text);
        Assert.Equal("Tern", g.port_vc._ShipInfo.textShipName.text);
        Assert.Equal(3, g.port_vc.selected_ship_type);
        Assert.True(g.port_vc.textLongContractNum.text != "0");

        SelectedContractItem[] items = g.port_vc.trContractItems.GetComponentsInChildren<SelectedContractItem>();
        Assert.NotEmpty(items);
        Assert.All(items, i => Assert.True(Function.IsValidShipment(14, g.gl.PortContract[2, int.Parse(i.name)].item)));
        items[0].OnPointerDown(null);
        Assert.Equal(1, g.gl.SelectedContractListNum);
        Assert.Equal(g.gl.PortContract[2, int.Parse(items[0].name)].idx, g.gl.SelectedContractList[0].idx);
        Assert.StartsWith("* ", items[0].GetComponent<UnityEngine.UI.Text>().text);

        g.port_vc.OnGameMain();
        Game.RunUntilScene("GameMain");
        Assert.Null(g.port_vc);
        Assert.Empty(Player.Errors);
    }
}
