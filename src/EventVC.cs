using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ship event popup (Subview/Misc/EventVC): hidden fee, port strike delay, pirates. GameTimer
/// registers its root as a subview.
/// </summary>
public class EventVC : MonoBehaviour
{
    public Text textTitle;
    public Text textMessage;

    int ship_ary_idx;

    // event_arg0 is the fee or ransom of types 1 and 3, and the strike's port data of type 2.
    public void showEvent(int event_type, int ship_ary_idx)
    {
        this.ship_ary_idx = ship_ary_idx;
        Global.user_ship ship = g.gl.UserShip[ship_ary_idx];

        textTitle.text = g.sub_lang.getString(string.Format("event_title_{0}", event_type));
        textMessage.text = string.Format(g.sub_lang.getString(string.Format("event_msg_{0}", event_type)),
            ship.name, g.gl.PortInfo[ship.port[1]].name, Currency.currency(ship.event_arg0), ship.event_period);
    }

    // A triggered event (status 4) leaves the ship waiting at sea for event_period ticks; GameTimer
    // sends it on when that time has come.
    public void OnClose()
    {
        if (g.gl.UserShip[ship_ary_idx].status == 4)
        {
            g.gl.UserShip[ship_ary_idx].status = 5;
            g.gl.UserShip[ship_ary_idx].event_time = DateFunc.addSecToDate(g.gl.CurrentTime, g.gl.UserShip[ship_ary_idx].event_period);
            if (g.gm_mgr != null)
                g.gm_mgr.SetShipStatus(ship_ary_idx);
        }

        g.game_mgr.OnSubviewClose(gameObject.GetInstanceID(), true);
        Destroy(gameObject);
    }
}
