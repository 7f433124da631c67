using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;
using Vectrosity;

public class ShipController : MonoBehaviour
{
	public	Transform	trDestination;
	public	Transform	trCanvas;

	private	NavMeshAgent nav_mesh_agent;
	private	VectorLine	path_line;

	void	Start ()
	{
		nav_mesh_agent = GetComponent<NavMeshAgent>();
	}

	/// <summary>
	/// Draws paths from the agent to 100 random points, each 50..250 from the origin on x and on z,
	/// with random sign.
	/// </summary>
	void	TestMultiplePath()
	{
		var path = new NavMeshPath();
		for(int i = 0; i < 100; i++)
		{
			path.ClearCorners();

			float x = Random.Range(50f, 250f);
			if(Random.Range(0, 100) < 50)
				x *= -1;
			float z = Random.Range(50f, 250f);
			if(Random.Range(0, 100) < 50)
				z *= -1;
			
			Vector3 dest = new Vector3(x, 1, z);

			nav_mesh_agent.CalculatePath(dest, path);

			List<Vector3> corners = new List<Vector3>();
			for(int j = 0; j < path.corners.Length; j++)
				corners.Add(path.corners[j]);
			
			DrawPath(corners, "path " + i);
		}
	}

	void	DrawPath(List<Vector3> points, string name)
	{
		var line_width = 1.0f;
		var line = new VectorLine(name, points, null, line_width, LineType.Continuous);
		line.joins = Joins.None;
		line.Draw3D();
		line.rectTransform.SetParent(trCanvas);
	}

	void	DrawPath(NavMeshPath path, string name)
	{
		// The path of the last move replaces the one drawn before it.
		if(path_line != null)
			Destroy(path_line.rectTransform.gameObject);

		List<Vector3> corners = new List<Vector3>(path.corners);
		var line_width = 1.0f;
		var line = new VectorLine(name, corners, null, line_width, LineType.Continuous);
		path_line = line;
		line.joins = Joins.None;
		line.Draw3D();
		line.rectTransform.SetParent(trCanvas);
	}

	public	void	Move(Vector3 start, Vector3 destination)
	{
		if(nav_mesh_agent != null)
		{
			// Stop, then Warp, so the agent starts fresh from start instead of following its old
			// path; Resume lets it travel the new one.
			nav_mesh_agent.Stop();
			nav_mesh_agent.Warp(start);
			nav_mesh_agent.Resume();
			// Started by name, so a move still computing its path is stopped by the same name.
			StopCoroutine("Move_Coroutine");
			StartCoroutine("Move_Coroutine", destination);
		}
	}

	IEnumerator Move_Coroutine(Vector3 destination)
	{
		if (nav_mesh_agent.SetDestination(destination))
		{
			while (true)
			{
				// Waits until the path is computed, then draws it at the end of the frame and
				// ends.
				if (!nav_mesh_agent.pathPending)
				{
					yield return new WaitForEndOfFrame();
					DrawPath(nav_mesh_agent.path, "Default");
					Debug.Log("SetDestination OK");
					yield break;
				}
				else
				{
					Debug.Log("SetDestination processing");
				}
				yield return null;
			}
		}
		else
			Debug.Log("SetDestination Fail");
	}
}
