using UnityEngine;
using UnityEngine.UI;

namespace Dev_Script
{
	/// <summary>
	/// The Port screen's panel of the selected ship: name, route, speed, service life, maintenance
	/// and fuel, with its navigate and maintenance buttons.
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

		WorldMapVC world_map_vc;
		int navigate_port_to;

		// The selected ship lies anchored here and is not on a regular route.
		bool IsFreeShipAnchored()
		{
			return g.gl.SelectedShipIdx != -1 && g.gl.UserShip[g.gl.SelectedShipIdx].status == 0 && g.gl.UserShip[g.gl.SelectedShipIdx].regular_operation == 0;
		}

		// The "navigate" button: the world map chooses the port the ship sails to with the picked contracts.
		public void OnNavigate()
		{
			if (IsFreeShipAnchored() == false)
				return;
			// the map takes no port tap at step 26
			if (g.gl.TutorialOn && g.gl.TutorialIdx == 26)
				g.tutorial_mgr.updateNextTutorial();

			navigate_port_to = -1;
			world_map_vc = Instantiate(Resources.Load<GameObject>("Subview/Misc/WorldMapVC")).GetComponent<WorldMapVC>();
			world_map_vc.Init(WorldMapVC.MAP_MODE.UNREGULAR_DEPARTURE);
			world_map_vc.SetPort(g.gl.SelectedPortIdx);
			world_map_vc.AddTouchPortListener(OnSelectPort);
			world_map_vc.AddTouchConfirmListener(OnDepart);
		}

		void OnSelectPort(int port_idx)
		{
			navigate_port_to = port_idx;
		}

		void OnDepart()
		{
			if (navigate_port_to < 0)
				return;
			g.game_timer.NavigateShip(g.gl.SelectedShipIdx, navigate_port_to);
			world_map_vc.Close();
		}

		// The "maintenance" button.
		public void OnMaintenance()
		{
			if (IsFreeShipAnchored() == false)
				return;
			g.game_timer.MaintainShip(g.gl.SelectedShipIdx);
			updateView();
		}

		public void updateMaintenanceState()
		{
			textMaintenance.text = string.Format("{0:f1}", g.gl.UserShip[g.gl.SelectedShipIdx].maintenance);
		}
	}
}
