using System;
using System.Linq;
using ServerState;
using ServerShip = ServerState.Ship;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// J6 (the game clock), J7 (the main screen) and J13 (the ship action list) with the server stand-in in-process.
public class MainScreenTests
{
    static Company Company() { return Game.World.Companies.Single(c => c.UserID == g.gl.UserID); }

    // A new player in GameMain with the start popups closed; the ships given are loaded with a relogin.
    static Company Play(string name, params ServerShip[] ships)
    {
        Game.Start();
        Game.Register(name);
        Game.RunUntil(() => Game.View<CreditBonusVC>() != null);
        if (ships.Length > 0)
        {
            Company().Ships.AddRange(ships);
            Game.Restart();
            Game.RunUntil(() => g.game_main_vc != null && g.gm_mgr != null);
        }
        else
        {
            Game.View<CreditBonusVC>().OnClose();
            Game.RunUntil(() => Game.View<DailyBonusVC>() != null);
            Game.View<DailyBonusVC>().OnClose();
        }
        Player.RunFor(0.5f);
        return Company();
    }

    [Fact]
    public void ClockRunsADayAndAMonthEndSettlesTheAccountsThenStopsAndSavesThePlayTime()
    {
        Company company = Play("Clock Line");
        company.Ports.Add(new UserPort { Port = company.MainPort, Branch = 1 });
        long cash = g.gl.User.company_cash;
        int fuel = g.gl.PortInfo[5].fuel_price[0];
        g.gl.CurrentTime = 2020013190;

        g.game_timer.OnPlayPause();
        g.game_timer.OnChangeGameSpeed(1);
        Assert.Equal(2, GameTimer.GetGameSpeed());
        Game.RunUntil(() => g.gl.User.company_cash != cash, 5f);
        Assert.Equal(cash - Game.World.C("BranchOperationCost"), g.gl.User.company_cash);
        Assert.Equal(company.Cash, g.gl.User.company_cash);
        Assert.Equal("$" + Currency.currency(company.Cash), g.money_vc.textCash.text);
        Assert.Equal(Game.World.C("BranchOperationCost"), g.gl.User.operation_exp[1]);
        Assert.Equal(fuel, g.gl.PortInfo[5].fuel_price[1]);
        Assert.True(g.game_main_vc.objNewReport.activeSelf);
        Game.RunUntil(() => g.gl.CurrentTime >= 2020020110, 2f);
        Assert.Equal(2, GameTimer.GetGameSpeed());
        Assert.Equal("2020.02.01", g.money_vc.textDate.text);

        g.game_timer.OnPlayPause();
        Game.RunUntil(() => company.Time == g.gl.CurrentTime, 2f);
        Assert.Equal(0, GameTimer.GetGameSpeed());
        Assert.Empty(Player.Errors);
    }
}
