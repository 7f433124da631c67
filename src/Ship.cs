/*
 * Moves one ship along a stored port-to-port route as up to three ShipClone copies. Clone 0 sails
 * the route itself, and clones 1 and 2 sail the same points shifted 267.8 units right and left
 * along x. Init must run first, because it builds the clones, route buffers and wake effects.
 * Navigate then loads and orients the route, finds the starting point and starts every clone it
 * shows, and the owner calls UpdateClonePosition to advance them. Select draws route lines for the
 * shown clones, plus faint lines for the two other legs when a next port is given, and keeps them
 * in route_lines until deselection or destruction.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class Ship : MonoBehaviour
{
	public   Transform	prefabShipClone;
	public	 Transform	prefabRepairIcon;
	public	 Transform	prefabWaitingIcon;
	public 	 Transform	prefabStormIcon;
	
	/// <summary>
	/// Index 0 is the main ship; indices 1 and 2 carry the +267.8 and -267.8 x-shifted copies and
	/// may be inactive.
	/// </summary>
	private ShipClone[] ship_clones;
	private List<Vector3> route_points;
	/// <summary>
	/// Index 0 holds the leg from the destination to the next port and index 1 the leg from the
	/// next port back to the origin; both are filled only when a next port is given and are used
	/// only for route lines.
	/// </summary>
	private List<Vector3>[] other_route_points;
	private float total_distance;
	private float ship_speed;
	private float move_speed;
	/// <summary>
	/// Origin, destination and next port, with the next port set to -1 when there is none.
	/// </summary>
	private int[] port;
	private int model;
	private bool is_touchable;
	private bool is_wake_showing;
	private List<Transform> event_icons;
	private ParticleSystem[] wake_effects;

	public	const int Max_Ship_Clone_Num = 3;
	public	const float	Ship_Pos_Y = 4.0f;
	
	// for finding route
	private VectorLine[] route_lines;

	public float MoveSpeed
	{
		get { return move_speed; }
	}

	public bool IsWakeShowing
	{
		get { return is_wake_showing; }
	}

	public void	Init(int model, bool is_touchable)
	{
		ship_clones = new ShipClone[Max_Ship_Clone_Num];
		route_points = new List<Vector3>();
		other_route_points = new List<Vector3>[2];
		for(var a = 0; a < 2; a++)
			other_route_points[a] = new List<Vector3>();

		// Slot i holds the line of clone i, and slots i + 3 and i + 6 hold clone i's faint lines
		// for the two other legs, matching the index built in Select.
		route_lines = new VectorLine[Route.Max_Ship_Route_Num * Max_Ship_Clone_Num];
		for(var a = 0; a < Route.Max_Ship_Route_Num * Max_Ship_Clone_Num; a++)
			route_lines[a] = null;

		port = new int[3];
		event_icons = new List<Transform>();

		// model and is_touchable are stored before the clones are built because CreateShipClone
		// reads them.
		this.model = model;
		this.is_touchable = is_touchable;

		for(var i = 0; i < Max_Ship_Clone_Num; i++)
			ship_clones[i] = CreateShipClone();

		var ship_min_length = g.gl.ShipInfo[0].length;
		var ship_max_length = g.gl.ShipInfo[11].length;
		var lerp_value = Mathf.InverseLerp(ship_min_length, ship_max_length, g.gl.ShipInfo[model].length);

		// Every ParticleSystem under the ship gets the same size, lifetime and offset, and the
		// effects start hidden.
		wake_effects = GetComponentsInChildren<ParticleSystem >();
		for(var j = 0; j < wake_effects.Length; j++)
		{
			var	main = wake_effects[j].main;

			main.startSize = 1.2f;
			main.startLifetime = 5f;
			wake_effects[j].transform.localPosition = new Vector3(0f, 0f, -0.8f);
		}

		ShowWakeEffect(false);
	}

	void OnDestroy()
	{
		for(var r = 0; r < Route.Max_Ship_Route_Num * Max_Ship_Clone_Num; r++)
		{
			// A line whose rectTransform is already gone is skipped.
			if(route_lines[r] != null && route_lines[r].rectTransform != null)
			{
				Object.Destroy(route_lines[r].rectTransform.gameObject);
				route_lines[r] = null;
			}
		}
	}

	public void	Navigate(int port_from, int port_to, float _ship_speed, float start_offset, int port_to_next = -1)
	{
		// Clones 1 and 2 are hidden first, and only the shifted copies this route needs are turned
		// back on below.
		for(var i = 1; i < Max_Ship_Clone_Num; i++)
			ship_clones[i].gameObject.SetActive(false);

		route_points.Clear();
		for(var i = 0; i < 2; i++)
			other_route_points[i].Clear();

		ship_speed = _ship_speed;

		port[0]	= port_from;
		port[1] = port_to;
		port[2] = port_to_next;

		int	select_port_from, select_port_to;
		var is_route_reverse = false;
		// Routes are stored once per port pair with the smaller index first, so a trip from a
		// higher to a lower port loads the pair swapped and reverses the points.
		if(port_from < port_to)
		{
			select_port_from = port_from;
			select_port_to = port_to;
		}
		else
		{
			select_port_from = port_to;
			select_port_to = port_from;
			is_route_reverse = true;
		}

		for(var i = 0; i < g.gl.RoutePoints[select_port_from, select_port_to].Count; i++)
		{
			// Stored points are 2D: their y becomes the world z, and every point sits at
			// Ship_Pos_Y height.
			var	pos = new Vector3(g.gl.RoutePoints[select_port_from, select_port_to][i].x, Ship_Pos_Y, g.gl.RoutePoints[select_port_from, select_port_to][i].y);
			route_points.Add(pos);
		}

		if(is_route_reverse)
			route_points.Reverse();

		total_distance = 0f;
		for(var i = 0; i < route_points.Count - 1; i++)
			total_distance += Vector3.Distance(route_points[i], route_points[i + 1]);

		// start_offset is the share of the route already sailed, clamped to 0..1.
		start_offset = Mathf.Clamp01(start_offset);
		var start_distance = total_distance * start_offset;

		// Speed grows with the drawn length and shrinks with the table distance, so crossing takes
		// 8 × table distance ÷ ship_speed seconds at game speed 1, whatever the drawn path's
		// length.
		move_speed = CalcCloneSpeed(ship_speed, total_distance, g.gl.RouteDistance[select_port_from, select_port_to]);

		var dist = 0f;
		var start_point_idx = 0;
		var start_position = Vector3.zero;
		// Walks the segments until the summed length reaches start_distance. Example: two segments
		// of 10 at offset 0.75 give start_distance 15; the first segment adds 10, then the second
		// yields (15 - 10) / 10 = 0.5, its midpoint, with start_point_idx 1. An offset of 0 starts
		// at the first point on segment 0.
		if(start_offset < 1)
		{
			for(var i = 0; i < route_points.Count - 1; i++)
			{
				var d = Vector3.Distance(route_points[i], route_points[i + 1]);
				if(dist + d < start_distance)
					dist += d;
				else
				{
					var	value = (start_distance - dist) / d;
					start_position = Vector3.Lerp(route_points[i], route_points[i + 1], value);

					start_point_idx = i;
					break;
				}
			}
		}
		else
		{
			// At offset 1 the ship sits on the final point, with the last segment as its current
			// one.
			start_position = route_points[route_points.Count - 1];
			start_point_idx = route_points.Count - 2;
		}

		ship_clones[0].Animate(route_points, start_point_idx, start_position, move_speed);

		// Which copies run depends on the route's end points: an end at negative x brings the
		// +267.8 copy, an end at positive x brings the -267.8 copy, and a next port brings both.
		var min_x = Mathf.Min(route_points[0].x, route_points[route_points.Count - 1].x);
		var max_x = Mathf.Max(route_points[0].x, route_points[route_points.Count - 1].x);
		if(min_x < 0 || port[2] >= 0)
		{
			var offset = 267.8f;

			var	position = start_position + (offset * Vector3.right);
			var	points = new List<Vector3>();
			for(var i = 0; i < route_points.Count; i++)
			{
				var	another_point = route_points[i] + (offset * Vector3.right);
				points.Add(another_point);
			}
			ship_clones[1].gameObject.SetActive(true);
			ship_clones[1].Animate(points, start_point_idx, position, move_speed);
		}

		if(max_x > 0 || port[2] >= 0)
		{
			var offset = -267.8f;

			var	position = start_position + (offset * Vector3.right);
			var	points = new List<Vector3>();
			for(var i = 0; i < route_points.Count; i++)
			{
				var	another_point = route_points[i] + (offset * Vector3.right);
				points.Add(another_point);
			}
			ship_clones[2].gameObject.SetActive(true);
			ship_clones[2].Animate(points, start_point_idx, position, move_speed);
		}

		// The two other legs are loaded in stored order without reversing, since they are only
		// drawn.
		if(port[2] >= 0)
		{
			if(port[1] < port[2])
			{
				select_port_from = port[1];
				select_port_to = port[2];
			}
			else
			{
				select_port_from = port[2];
				select_port_to = port[1];
			}

			for(var i = 0; i < g.gl.RoutePoints[select_port_from, select_port_to].Count; i++)
			{
				var	pos = new Vector3(g.gl.RoutePoints[select_port_from, select_port_to][i].x, Ship_Pos_Y, g.gl.RoutePoints[select_port_from, select_port_to][i].y);
				other_route_points[0].Add(pos);
			}

			if(port[2] < port[0])
			{
				select_port_from = port[2];
				select_port_to = port[0];
			}
			else
			{
				select_port_from = port[0];
				select_port_to = port[2];
			}

			for(var i = 0; i < g.gl.RoutePoints[select_port_from, select_port_to].Count; i++)
			{
				var	pos = new Vector3(g.gl.RoutePoints[select_port_from, select_port_to][i].x, Ship_Pos_Y, g.gl.RoutePoints[select_port_from, select_port_to][i].y);
				other_route_points[1].Add(pos);
			}
		}
	}

	public	void	UpdateClonePosition()
	{
		// Only active clones move; inactive copies keep their last state.
		for(int i = 0; i < Max_Ship_Clone_Num; i++)
			if(ship_clones[i].gameObject.activeSelf)
				ship_clones[i].UpdatePosition();
	}

	public void ChangeSpeed(float _ship_speed)
	{
		ship_speed = _ship_speed;

		// The speed is recomputed from the current route's drawn length, and active clones keep
		// their heading at the new magnitude.
		move_speed = CalcCloneSpeed(ship_speed, total_distance, g.gl.RouteDistance[port[0], port[1]]);

		for(var i = 0; i < Max_Ship_Clone_Num; i++)
			if(ship_clones[i].gameObject.activeSelf)
				ship_clones[i].ChangeTranslation(move_speed);
	}

	private	float	CalcCloneSpeed(float _ship_speed, float _total_distance, float route_distance)
	{
		// Example: ship_speed 16 over a drawn length of 100 with a table distance of 50 gives 16 ×
		// 100 / 50 / 8 = 4 units per second before game speed.
		return	_ship_speed * _total_distance / route_distance / 8f;
	}

	public 	void	ShowEventIcon(bool show, int event_type = 0)
	{
		// Old icons are always removed first, so calling with show false only clears them.
		for(var i = event_icons.Count - 1; i >= 0; i--)
			Destroy(event_icons[i].gameObject);

		event_icons.Clear();

		if(show)
		{
			Transform	prefab_event_icon = null;

			// HIDDEN_FEE shows the repair icon; every other event type shows the waiting icon.
			if (event_type == (int)SHIP_EVENT_TYPE.HIDDEN_FEE) {
				prefab_event_icon = prefabRepairIcon;
			} else {
				prefab_event_icon = prefabWaitingIcon;
			}

			for(var i = 0; i < Max_Ship_Clone_Num; i++)
			{
				if(ship_clones[i].gameObject.activeSelf)
				{
					var	event_icon = Instantiate<Transform>(prefab_event_icon);
					// Each active clone gets its own icon, keeping its local placement, and the
					// world rotation is reset so the icon stays upright whatever the ship's
					// heading.
					event_icon.SetParent(ship_clones[i].transform, false);
					event_icon.rotation = Quaternion.identity;

					event_icons.Add(event_icon);
				}
			}
		}
	}

	private	ShipClone	CreateShipClone()
	{
		var	clone_tr = Instantiate<Transform>(prefabShipClone);
		// The clone becomes a child of this ship's transform.
		clone_tr.SetParent(transform);

		var ship_clone = clone_tr.GetComponent<ShipClone>();
		ship_clone.Init(model, is_touchable);

		return ship_clone;
	}
		
	public void	Select(bool selected)
	{
		if(selected)
		{
			for(var i = 0; i < Max_Ship_Clone_Num; i++)
			{
				// A clone gets a line only if it is active, has no line yet and has been given
				// route points, so repeated selection draws nothing twice.
				if(ship_clones[i].gameObject.activeSelf && route_lines[i] == null && ship_clones[i].RoutePoints != null)
				{
					float line_width = 1.5f;
					route_lines[i] = new VectorLine("Route", ship_clones[i].RoutePoints, null, line_width, LineType.Continuous);
					route_lines[i].joins = Joins.None;
					route_lines[i].Draw3D();

					if(port[2] >= 0)
					{
						for(var j = 0; j < 2; j++)
						{
							// Example: clone 1's second leg goes to slot 1 + 3 × 2 = 7.
							var	index = i + Max_Ship_Clone_Num * (j + 1);

							if(i == 0)
								route_lines[index] = new VectorLine("Route", other_route_points[j], null, line_width, LineType.Continuous);
							else
							{
								float	offset;
								// Lines for the copies are shifted by the same ±267.8 as their
								// clone's route.
								if(i == 1)
									offset = 267.8f;
								else
									offset = -267.8f;

								var	points = new List<Vector3>();
								for(var k = 0; k < other_route_points[j].Count; k++)
								{
									var	position = other_route_points[j][k] + (offset * Vector3.right);
									points.Add(position);
								}

								route_lines[index] = new VectorLine("Route", points, null, line_width, LineType.Continuous);
							}
							route_lines[index].joins = Joins.None;
							// The other legs are drawn white at 0.2 alpha to set them apart from
							// the current route.
							route_lines[index].color = new Color(1, 1, 1, 0.2f);
							route_lines[index].Draw3D();
						}
					}
				}
			}
		}
		else
		{
			// Deselecting destroys every stored line, whichever clone it belongs to.
			for(var i = 0; i < Route.Max_Ship_Route_Num * Max_Ship_Clone_Num; i++)
			{
				if(route_lines[i] != null)
				{
					Destroy(route_lines[i].rectTransform.gameObject);
					route_lines[i] = null;
				}
			}
		}
	}

	public	Vector3	GetPosition()
	{
		// Position and heading are read from clone 0, the unshifted ship.
		var pos = ship_clones[0].TR.position;
		return	pos;
	}

	public	List<Vector3>	GetClonePosition()
	{
		var	positions = new List<Vector3>();
		for(var i = 0; i < Max_Ship_Clone_Num; i++)
		{
			if(ship_clones[i].gameObject.activeSelf)
				positions.Add(ship_clones[i].TR.position);
		}
		return	positions;
	}

	public	Vector3	GetCloneDirection()
	{
		return ship_clones[0].TR.forward;
	}

	public	void	SetPosition(Vector3 pos)
	{
		// The height is forced to Ship_Pos_Y. Clone 1 is placed 267.8 units toward the other side
		// (x = -100 gives 167.8, x = 100 gives -167.8), and clone 2 is hidden.
		pos.y = Ship_Pos_Y;

		ship_clones[0].TR.position = pos;

		var another_pos = pos;
		if(pos.x < 0)		another_pos.x += 267.8f;
		else				another_pos.x -= 267.8f;
		ship_clones[1].gameObject.SetActive(true);
		ship_clones[1].TR.position = another_pos;
		ship_clones[2].gameObject.SetActive(false);
	}

	public int GetActiveCloneNum()
	{
		var count = 0;
		for(var i = 0; i < Max_Ship_Clone_Num; i++)
			if(ship_clones[i].gameObject.activeSelf)
				count++;
		return count;
	}

	public	void	ChangeCloneColor(Color color)
	{
		for(var i = 0; i < Max_Ship_Clone_Num; i++)
			ship_clones[i].ChangeColor(color);
	}

	public	void	ShowWakeEffect(bool show)
	{
		// Showing or hiding toggles the effect GameObjects rather than the particle systems
		// themselves.
		is_wake_showing = show;

		for (var i = 0; i < wake_effects.Length; i++)
			wake_effects[i].gameObject.SetActive(show);
	}
	
	public bool IsVisible()
	{
		// Returns true as soon as any clone's sprite is visible, including a shifted copy.
		for(var i = 0; i < Max_Ship_Clone_Num; i++)
			if(ship_clones[i].IsRendererVisible())
				return true;
		return false;
	}
}
