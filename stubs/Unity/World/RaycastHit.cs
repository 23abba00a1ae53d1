// Stands in for Unity's RaycastHit: where a ray met a collider or the ground.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
    }
}
