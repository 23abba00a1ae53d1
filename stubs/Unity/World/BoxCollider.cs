// Stands in for Unity's BoxCollider: a box of size around center (local), turned about y with its transform. On the
// stand-in's flat ground its footprint alone counts: a solid box stops a CharacterController that would move into it.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);

        internal override bool Blocks(Vector3 p, float r)
        {
            Vector3 s = transform.lossyScale;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float dx = Mathf.Max(Mathf.Abs(local.x - center.x * s.x) - size.x * Mathf.Abs(s.x) * 0.5f, 0f);
            float dz = Mathf.Max(Mathf.Abs(local.z - center.z * s.z) - size.z * Mathf.Abs(s.z) * 0.5f, 0f);
            return dx * dx + dz * dz < r * r;
        }
    }
}
