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
        Game.RunUntil(() => g.gl.User.company_name == name && g.money_vc != null);
        return Game.World.Companies.Single(c => c.UserID == g.gl.UserID);
    }

    // Closes the open message box.
    static void Ok()
    {
        Game.View<MessageVC>().OnOk();
        Game.RunUntil(() => Game.View<MessageVC>() == null);
    }

    // The shipyard, as GameMainVC opens it once the server has its regular routes.
    static BuyShipVC OpenShipyard()
    {
        SceneManager.LoadScene("BuyShip");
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
        yard.OnNext();
        Assert.Equal("18,000 ton", yard.textDWT.text);
        Assert.NotNull(GameObject.Find("ship_1"));

        EventSystem.current.Tap(GameObject.Find("1"));
        Assert.Equal(5, yard.selected_ship_model);
        yard.OnBuy();
        Assert.Contains("license", Game.Message());
        Ok();

        EventSystem.current.Tap(GameObject.Find("0"));
        g.gl.User.buy_ship_cost_discount_coupon = company.Coupons[0] = 1;
        yard.OnBuy();
        Assert.True(yard.BuyShipConfirmWindow.activeSelf);
        yard.toggleCoupon.isOn = true;
        yard.OnSetCoupon();
        Assert.Equal("$5,580,000", yard.textConfirmPrice.text);
        yard.OnConfirmBuy(0);
        Assert.Contains("30 days", Game.Message());
        Assert.Equal(50000000 - 5580000, g.gl.User.company_cash);
        Assert.Equal(0, g.gl.User.buy_ship_cost_discount_coupon);
        Assert.Equal(-2, g.gl.UserShip[0].status);
        Assert.Equal(2020013100, g.gl.UserShip[0].arrival_time);
        Assert.Equal(company.Cash, g.gl.User.company_cash);
        Ok();

        yard.toggleCoupon.isOn = false;
        yard.OnBuy();
        yard.OnConfirmBuy(1);
        Assert.Contains("ready", Game.Message());
        Assert.Equal(2, company.Ships.Count);
        Assert.Equal(new[] { 1, 2 }, company.Ships.Select(s => s.Idx));
        Assert.Equal(company.Credit, g.gl.User.credit);
        Ok();

        yard.OnWorldMap();
        Game.RunUntil(() => g.ship_action_list_vc.IsActionExist());
        Assert.Contains(g.ship_action_list_vc.GetComponentsInChildren<ShipActionListUnit>(), u => u.textShipName.text == "New Ship");
        Assert.Empty(Player.Errors);
    }
}
