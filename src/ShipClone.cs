/*
 * Moves one ship sprite along a polyline one segment at a time, driven by UpdatePosition calls
 * from its owner. Animate sets the route, position and speed and aims at the next point. Each
 * update advances by a fixed translation, and when the ship leaves the current segment's bounding
 * box, the overshoot carries onto the next segment.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipClone : MonoBehaviour
{
	private Transform tr;
	private List<Vector3> route_points;
	private int	start_point_idx;
	private	bool is_moving;
	private	Vector3	translation;
	/// <summary>
	/// Bounds of the current segment, packed as min x, max x, min z and max z in x, y, z and w.
	/// </summary>
	private	Vector4	move_rect;
	private float move_speed;

	private SpriteRenderer sprite_renderer;

	public	Transform	TR {get {return tr;}}
	public	List<Vector3>	RoutePoints {get {return route_points;}}

	public void Init(int model, bool is_touchable)
	{
		tr = transform;

		sprite_renderer = GetComponentInChildren<SpriteRenderer>();
		sprite_renderer.sprite = g.gl.GetShipTopSprite(model);

		enabled = false;

		// Untouchable ships have their BoxCollider turned off.
		if(is_touchable == false)
		{
			var	box_colider = GetComponent<BoxCollider>();
			box_colider.enabled = false;
		}
	}
		
	public	void	UpdatePosition()
	{
		if(is_moving)
		{
			// The step scales with game speed and frame time, so ChangeTranslation and the game
			// speed both alter pace.
			tr.position += translation * GameTimer.GetGameSpeed() * Time.deltaTime;
			if(IsPointGetOutOfRect(tr.position, move_rect))
			{
				// Example: a segment ending at (10, 4, 0) with the ship at (11, 4, 0) gives dist
				// 1, and a next direction of (0, 0, 1) puts the ship at (10, 4, 1).
				if(start_point_idx < route_points.Count - 2)
				{
					var	dist = Vector3.Distance(route_points[start_point_idx + 1], tr.position);
					var dir = (route_points[start_point_idx + 2] - route_points[start_point_idx + 1]).normalized;
					tr.position = route_points[start_point_idx + 1] + (dir * dist);
					start_point_idx++;
					MoveByStep();
				}
				else
				{
					// On the last segment the ship snaps to the final point and stops.
					is_moving = false;
					this.enabled = false;
					tr.position = route_points[start_point_idx + 1];
				}
			}
		}
	}

	public	void	Animate(List<Vector3> points, int _start_point_idx, Vector3 start_position, float _move_speed)
	{
		enabled = true;

		route_points = points;
		tr.position = start_position;
		start_point_idx = _start_point_idx;
		move_speed = _move_speed;
		MoveByStep();
		is_moving = true;
	}

	private void MoveByStep()
	{
		var target = route_points[start_point_idx + 1];
		tr.LookAt(target);
		// The translation follows the new heading toward the segment's end point.
		translation = tr.forward * move_speed;

		move_rect.x = Mathf.Min(route_points[start_point_idx].x, route_points[start_point_idx + 1].x);
		move_rect.y = Mathf.Max(route_points[start_point_idx].x, route_points[start_point_idx + 1].x);
		move_rect.z = Mathf.Min(route_points[start_point_idx].z, route_points[start_point_idx + 1].z);
		move_rect.w = Mathf.Max(route_points[start_point_idx].z, route_points[start_point_idx + 1].z);
	}

	public	void	ChangeTranslation(float _move_speed)
	{
		move_speed = _move_speed;
		// Keeps the heading and rescales only the magnitude.
		translation = translation.normalized * move_speed;
	}

	private	bool IsPointGetOutOfRect(Vector3 point, Vector4 rect)
	{
		// The margin keeps float drift on a segment parallel to an axis inside its zero-width box.
		const float margin = 0.01f;
		if(point.x < rect.x - margin || point.x > rect.y + margin || point.z < rect.z - margin || point.z > rect.w + margin)
			return true;
		return	false;
	}

	public	bool	IsRendererVisible()
	{
		return	sprite_renderer.isVisible;
	}

	public	void	ChangeColor(Color color)
	{
		sprite_renderer.color = color;
	}
}
