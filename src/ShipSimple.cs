using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The small info box of the selected ship on the GameMain map.
/// </summary>
public class ShipSimple : MonoBehaviour
{
	public Text textShipName;
	public Text textRoute;

	private int ship_ary_idx;

	public void UpdateView(int ship_ary_idx)
	{
		this.ship_ary_idx = ship_ary_idx;
		Global.user_ship ship = g.gl.UserShip[ship_ary_idx];

		textShipName.text = ship.name;
		if (ship.IsOnRoute())
			textRoute.text = string.Format("{0} - {1}", g.gl.PortInfo[ship.port[0]].name, g.gl.PortInfo[ship.port[1]].name);
		else
			textRoute.text = g.gl.PortInfo[ship.port[1]].name;
	}

	// The box follows its ship on the map.
	public void UpdatePosition()
	{
		if (g.gm_mgr != null)
			transform.position = g.gm_mgr.GetShipPosition(ship_ary_idx);
	}
}
