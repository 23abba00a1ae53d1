// Stands in for Unity's NavMesh, NavMeshHit and NavMeshPath: the walkable area is the whole flat ground at y = 0, and paths are straight.
namespace UnityEngine
{
    public sealed class NavMesh
    {
        public const int AllAreas = -1;

        // The ground point below or above sourcePosition when it lies within maxDistance; else a hit at infinity.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            bool found = Mathf.Abs(sourcePosition.y) <= maxDistance;
            float inf = float.PositiveInfinity;
            hit = new NavMeshHit { position = found ? new Vector3(sourcePosition.x, 0f, sourcePosition.z) : new Vector3(inf, inf, inf) };
            return found;
        }

        // The ground has no edge, so the nearest walkable point is the one straight below or above.
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0f, sourcePosition.z) };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            return true;
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }
}
