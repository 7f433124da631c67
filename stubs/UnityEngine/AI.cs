// Stand-in of the Unity engine (headless): NavMeshAgent without a navmesh. A path is the straight segment
// from the agent's position to the target; the agent does not move along it.
namespace UnityEngine.AI
{
    public sealed class NavMeshPath
    {
        internal Vector3[] corner_points = new Vector3[0];
        public Vector3[] corners { get { return (Vector3[])corner_points.Clone(); } }
        public void ClearCorners() { corner_points = new Vector3[0]; }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3[] path_corners = new Vector3[0];

        // Paths are computed at once.
        public bool pathPending { get { return false; } }
        public NavMeshPath path { get { return new NavMeshPath { corner_points = (Vector3[])path_corners.Clone() }; } }

        // Nothing moves; a stopped agent would not travel its path until Resume.
        public bool isStopped { get; set; }
        public void Stop() { isStopped = true; }
        public void Resume() { isStopped = false; }
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            path_corners = new Vector3[0];
            return true;
        }
        public bool SetDestination(Vector3 target)
        {
            path_corners = new Vector3[] { transform.position, target };
            return true;
        }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.corner_points = new Vector3[] { transform.position, targetPosition };
            return true;
        }
    }
}
