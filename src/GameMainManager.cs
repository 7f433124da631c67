/*
 * Builds the GameMain map from g.gl when it wakes: one Ship marker for each user ship, a
 * translucent Ship for each space user ship in use, a dot for each port, and a storm icon for each
 * ship in a pirate emergency. It registers itself in g.gm_mgr so that other code can call its
 * Update and Set methods, which read g.gl again and move markers, wakes, icons and dot colors.
 * ships shares its indices with g.gl.UserShip, and port_dots shares its indices with
 * g.gl.PortInfo. That lets Update turn a tapped object straight into a ship index or a port index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// The GameMain map: ship markers, port dots and the storm icon. g.gm_mgr is null outside GameMain.
/// </summary>
public class GameMainManager : MonoBehaviour
{
	public Transform prefabShip;
	public Transform prefabPortDot;
	public Transform prefabStormIcon;

	public Color colorPortDot = Color.white;
	public Color colorStrikePortDot = Color.red;

	/// <summary>
	/// ships[i] is the marker of g.gl.UserShip[i]; the array length is fixed at ship_num when Awake
	/// runs.
	/// </summary>
	private Ship[] ships;
	/// <summary>
	/// Sized to SpaceUserShip.Length, but only the first SpaceUserShipNum slots are filled, and
	/// only as they are needed; the update loops skip null slots.
	/// </summary>
	private Ship[] space_user_ships;
	private SpriteRenderer[] port_dots;
	/// <summary>
	/// Keyed by user ship index; MakeStormIcon keeps it to one icon per ship.
	/// </summary>
	private Dictionary<int, Transform> storm_icons = new Dictionary<int, Transform>();
	/// <summary>
	/// -1 means no ship is selected; otherwise it is an index into ships.
	/// </summary>
	private int selected_ship_idx = -1;
	/// <summary>
	/// Created on the first tap, because it needs EventSystem.current, and then reused with
	/// raycast_results for every later tap.
	/// </summary>
	private PointerEventData pointer_event_data;
	private List<RaycastResult> raycast_results = new List<RaycastResult>();

	void Awake()
	{
		g.gm_mgr = this;

		// The prefabs stay as inactive templates.
		prefabShip.gameObject.SetActive(false);
		prefabPortDot.gameObject.SetActive(false);
		prefabStormIcon.gameObject.SetActive(false);

		ships = new Ship[g.gl.User.ship_num];
		for (int i = 0; i < g.gl.User.ship_num; i++)
		{
			ships[i] = CreateShip(g.gl.UserShip[i].model, true);
			ships[i].name = g.gl.UserShip[i].name;
			// The position is set before the status icon; both read the same UserShip entry.
			SetShipNavigation(i);
			SetShipStatus(i);
		}

		space_user_ships = new Ship[g.gl.SpaceUserShip.Length];
		// The loop stops at SpaceUserShipNum, not at the array length; SetSpaceUserShipNavigation
		// creates each marker on first use.
		for (int i = 0; i < g.gl.SpaceUserShipNum; i++)
			SetSpaceUserShipNavigation(i);

		port_dots = new SpriteRenderer[Global.PortNum];
		for (int i = 0; i < Global.PortNum; i++)
		{
			Transform dot = Instantiate<Transform>(prefabPortDot);
			dot.SetParent(transform, false);
			dot.position = g.gl.PortInfo[i].position;
			dot.name = g.gl.PortInfo[i].name;
			port_dots[i] = dot.GetComponent<SpriteRenderer>();
		}
		// Hides the dots of ports whose exist is not 1 and colors the ports that are on strike.
		UpdatePortDots();

		// Brings back the storm icons of ships that were already in an emergency when the map was
		// built again.
		for (int i = 0; i < g.gl.User.ship_num; i++)
			if (g.gl.UserShip[i].event_type == (int)SHIP_EVENT_TYPE.PIRATE_EMERGENCY && (g.gl.UserShip[i].status == 4 || g.gl.UserShip[i].status == 5))
				MakeStormIcon(i);
	}

	void OnDestroy()
	{
		g.gm_mgr = null;
	}

	// A tap on the map selects the ship or shows the port under the finger.
	void Update()
	{
		// Reacts only to the start of a single-finger touch, and not at all while the main view is
		// missing.
		if (Input.touchCount != 1 || Input.GetTouch(0).phase != TouchPhase.Began || g.game_main_vc == null)
			return;

		if (pointer_event_data == null)
			pointer_event_data = new PointerEventData(EventSystem.current);
		pointer_event_data.position = Input.GetTouch(0).position;
		EventSystem.current.RaycastAll(pointer_event_data, raycast_results);
		if (raycast_results.Count == 0)
			return;

		// Only the topmost hit counts, and a ship wins over a port dot; IndexOf returns -1 when
		// the hit is neither.
		GameObject hit = raycast_results[0].gameObject;
		int ship_ary_idx = System.Array.IndexOf(ships, hit.GetComponentInParent<Ship>());
		int port_idx = System.Array.IndexOf(port_dots, hit.GetComponent<SpriteRenderer>());
		if (ship_ary_idx >= 0)
			ForceToSelectShip(ship_ary_idx);
		else if (port_idx >= 0)
		{
			// Closes the ship selection first, so the port info panel is not shown next to the
			// ship panel.
			DeselectShip();
			g.gl.SelectedPortIdx = port_idx;
			g.game_main_vc.ShowPortSimpleInfo(true);
		}
	}

	Ship CreateShip(int model, bool is_touchable)
	{
		// The template is inactive, so each clone has to be switched on.
		Transform tr = Instantiate<Transform>(prefabShip);
		tr.SetParent(transform, false);
		tr.gameObject.SetActive(true);
		Ship ship = tr.GetComponent<Ship>();
		ship.Init(model, is_touchable);
		return ship;
	}

	// Map speed: nautical miles a game day, as GameTimer times the voyages.
	float GetNavigationSpeed(int regular_speed, int speed)
	{
		// Example: regular_speed 20 at a level multiplier of 1.0 gives 20 × 1.0 × 24 = 480.
		return regular_speed * g.gl.ShipSpeedLevel[speed] * 24f;
	}

	float GetRouteOffset(int depart_time, int arrival_time)
	{
		// The fraction of the trip already sailed: a 4-day trip with 1 day gone gives 0.25. A trip
		// of zero or negative length returns 1, which puts the ship at its destination and avoids
		// dividing by zero.
		float total = DateFunc.getDayInterval(depart_time, arrival_time);
		if (total <= 0f)
			return 1f;
		return DateFunc.getDayInterval(depart_time, g.gl.CurrentTime) / total;
	}

	public Vector3 GetShipPosition(int ship_ary_idx)
	{
		return ships[ship_ary_idx].GetPosition();
	}

	public void UpdateShipPosition()
	{
		// Only active ships with status 1 move along their routes.
		for (int i = 0; i < ships.Length; i++)
			if (ships[i].gameObject.activeSelf && g.gl.UserShip[i].status == 1)
				ships[i].UpdateClonePosition();

		// The info panel of the selected ship follows it as it moves.
		if (selected_ship_idx >= 0 && g.game_main_vc != null)
			g.game_main_vc.ship_simple.UpdatePosition();
	}

	public void UpdateSpaceUserShipPosition()
	{
		for (int i = 0; i < g.gl.SpaceUserShipNum; i++)
			if (space_user_ships[i] != null && g.gl.SpaceUserShip[i].status == 1)
				space_user_ships[i].UpdateClonePosition();
	}

	public void UpdateShipWakeEffect()
	{
		// The wake is shown only while the clock runs and the ship has status 1.
		bool moving = GameTimer.GetGameSpeed() > 0;
		for (int i = 0; i < ships.Length; i++)
			ships[i].ShowWakeEffect(moving && g.gl.UserShip[i].status == 1);
	}

	public void UpdateSpaceUserShipWakeEffect()
	{
		bool moving = GameTimer.GetGameSpeed() > 0;
		for (int i = 0; i < g.gl.SpaceUserShipNum; i++)
			if (space_user_ships[i] != null)
				space_user_ships[i].ShowWakeEffect(moving && g.gl.SpaceUserShip[i].status == 1);
	}

	// The storm icon follows its ship and goes when the storm is over.
	public void UpdateStormIcon()
	{
		// The keys are copied first, because removing entries from a dictionary while enumerating
		// it throws.
		foreach (int i in new List<int>(storm_icons.Keys))
		{
			if (g.gl.UserShip[i].event_type == (int)SHIP_EVENT_TYPE.PIRATE_EMERGENCY && (g.gl.UserShip[i].status == 4 || g.gl.UserShip[i].status == 5))
				storm_icons[i].position = ships[i].GetPosition();
			else
			{
				Destroy(storm_icons[i].gameObject);
				storm_icons.Remove(i);
			}
		}
	}

	public void UpdatePortDots()
	{
		for (int i = 0; i < Global.PortNum; i++)
			port_dots[i].gameObject.SetActive(g.gl.PortInfo[i].exist == 1);
		UpdateStrikePortDot();
	}

	public void UpdateStrikePortDot()
	{
		for (int i = 0; i < Global.PortNum; i++)
			port_dots[i].color = g.game_mgr.CheckPortStrike(i) >= 0 ? colorStrikePortDot : colorPortDot;
	}

	/// <summary>
	/// A ship on route sails from where its times put it; any other ship lies at port[1].
	/// Ships still being built or not yet deployed are not on the map.
	/// </summary>
	public void SetShipNavigation(int ship_ary_idx)
	{
		Global.user_ship ship = g.gl.UserShip[ship_ary_idx];
		// A status of -2 hides the marker, and the method returns without setting a position.
		ships[ship_ary_idx].gameObject.SetActive(ship.status != -2);

		if (ship.status == -2)
			return;

		// A route whose two ends are the same port is treated as a ship docked at port[1].
		if (ship.IsOnRoute() && ship.port[0] != ship.port[1])
		{
			float offset = GetRouteOffset(ship.depart_time, ship.arrival_time);
			ships[ship_ary_idx].Navigate(ship.port[0], ship.port[1], GetNavigationSpeed(ship.regular_speed, ship.speed), offset);
		}
		else
			ships[ship_ary_idx].SetPosition(g.gl.PortInfo[ship.port[1]].position);
	}

	// Maintenance shows the repair icon; a ship waiting for orders, or at sea, the waiting icon.
	public void SetShipStatus(int ship_ary_idx)
	{
		// Status 2 shows icon variant 1, statuses 0, 3 and 5 show the default icon, and every
		// other status shows none.
		int status = g.gl.UserShip[ship_ary_idx].status;

		if (status == 2)
			ships[ship_ary_idx].ShowEventIcon(true, 1);
		else if (status == 0 || status == 3 || status == 5)
			ships[ship_ary_idx].ShowEventIcon(true);
		else
			ships[ship_ary_idx].ShowEventIcon(false);
	}

	public void ShowShipSelectionUI(bool show, int ship_ary_idx)
	{
		ships[ship_ary_idx].Select(show);
		selected_ship_idx = show ? ship_ary_idx : -1;

		// The marker highlight changes even when there is no main view to update.
		if (g.game_main_vc == null)
			return;

		if (show)
		{
			g.gl.SelectedShipIdx = ship_ary_idx;
			g.game_main_vc.ShowPortSimpleInfo(false);
			g.game_main_vc.HightShipUnitOnShipList(ship_ary_idx);
		}
		else
			g.game_main_vc.CancelSelectionOnShipList();

		g.game_main_vc.ShowShipSimple(show);
	}

	public void SetSpaceUserShipNavigation(int space_idx)
	{
		Global.space_user_ship ship = g.gl.SpaceUserShip[space_idx];
		// Each marker is created once, is not touchable, and is drawn at half alpha.
		if (space_user_ships[space_idx] == null)
		{
			space_user_ships[space_idx] = CreateShip(ship.model, false);
			space_user_ships[space_idx].ChangeCloneColor(new Color(1f, 1f, 1f, 0.5f));
		}

		if (ship.status == 1 && ship.port[0] != ship.port[1])
		{
			// The offset comes from the remaining time rather than the departure time. For a
			// distance of 960 at a speed of 480, days is 2; with 0.5 day left, the offset is 1 −
			// 0.5/2 = 0.75.
			float speed = GetNavigationSpeed(ship.regular_speed, ship.speed);
			float days = g.gl.RouteDistance[ship.port[0], ship.port[1]] / speed;
			float offset = 1f - DateFunc.getDayInterval(g.gl.CurrentTime, ship.arrival_time) / days;
			space_user_ships[space_idx].Navigate(ship.port[0], ship.port[1], speed, offset);
		}
		else
			space_user_ships[space_idx].SetPosition(g.gl.PortInfo[ship.port[1]].position);

		// Visibility follows the ShowSpaceUserShip setting, after the marker has been positioned.
		space_user_ships[space_idx].gameObject.SetActive(g.gl.ShowSpaceUserShip);
	}

	public void MakeStormIcon(int ship_ary_idx)
	{
		// A second call for the same ship is ignored.
		if (storm_icons.ContainsKey(ship_ary_idx))
			return;

		Transform icon = Instantiate<Transform>(prefabStormIcon);
		icon.SetParent(transform, false);
		icon.gameObject.SetActive(true);
		icon.position = ships[ship_ary_idx].GetPosition();
		storm_icons[ship_ary_idx] = icon;
	}

	public void ForceToSelectShip(int ship_ary_idx)
	{
		// Clears the old selection first, so only one ship is ever highlighted.
		DeselectShip();
		ShowShipSelectionUI(true, ship_ary_idx);
	}

	public void ChangeShipSpeed(int ship_ary_idx)
	{
		Global.user_ship ship = g.gl.UserShip[ship_ary_idx];
		// Ships lying in port have no movement speed to change.
		if (ship.IsOnRoute())
			ships[ship_ary_idx].ChangeSpeed(GetNavigationSpeed(ship.regular_speed, ship.speed));
	}

	public void DeselectShip()
	{
		// Does nothing when no ship is selected.
		if (selected_ship_idx >= 0)
			ShowShipSelectionUI(false, selected_ship_idx);
	}
}
