// Stands in for Unity's Collider: a shape the plain-geometry Physics tests rays and triggers against.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger { get; set; }

        // The shape in world space as a capsule: the segment a..b swept by radius (a sphere when a == b).
        internal virtual void Shape(out Vector3 a, out Vector3 b, out float radius) { a = b = transform.position; radius = 0f; }

        // Whether this solid collider stops a CharacterController of radius r standing at p (only boxes do).
        internal virtual bool Blocks(Vector3 p, float r) { return false; }

        internal static float MaxAbs(Vector3 v) { return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))); }
    }
}
