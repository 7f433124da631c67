using UnityEngine;
using UnityEngine.UI;

namespace Dev_Script
{
	/// <summary>
	/// The Port screen's panel of the selected ship: name, route, speed, service life, maintenance
	/// and fuel.
	/// </summary>
	public class ShipInfo : MonoBehaviour
	{
		public Text textShipName;
		public Text textOperation;
		public Text textSpeed;
		public Text textLifetime;
		public Text textMaintenance;
		public Text textFuel;

		public void updateView()
		{
			Global.user_ship ship = g.gl.UserShip[g.gl.SelectedShipIdx];
			textShipName.text = ship.name;
			if (ship.regular_operation == 1)
			{
				textOperation.text = string.Format("{0}: {1} - {2}", g.sub_lang.getString("regular_operation"), g.gl.PortInfo[ship.port[2]].name, g.gl.PortInfo[ship.port[3]].name);
				if (ship.port[4] >= 0)
					textOperation.text += " - " + g.gl.PortInfo[ship.port[4]].name;
			}
			else
			{
				textOperation.text = g.sub_lang.getString("unregular_operation");
			}
			textSpeed.text = string.Format("{0:f1} kn", ship.regular_speed * g.gl.ShipSpeedLevel[ship.speed]);
			textLifetime.text = string.Format("{0:f1}", ship.lifetime);
			textFuel.text = string.Format("{0} / {1} t", Currency.currency((int)ship.fuel_level), Currency.currency(g.gl.ShipInfo[ship.model].fuel_tank));
			updateMaintenanceState();
		}

		public void updateMaintenanceState()
		{
			textMaintenance.text = string.Format("{0:f1}", g.gl.UserShip[g.gl.SelectedShipIdx].maintenance);
		}
	}
}
