// Stands in for Unity's SphereCollider: a sphere at center (local) with radius, both following the transform's scale.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override void Shape(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            a = b = transform.position + transform.rotation * new Vector3(center.x * s.x, center.y * s.y, center.z * s.z);
            r = radius * MaxAbs(s);
        }
    }
}
