// Stands in for Unity's CharacterController: an upright capsule standing on its transform's position, moved over a flat ground at y = 0.
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        bool grounded;

        public float height { get; private set; } = 2f;
        public float radius { get; private set; } = 0.5f;
        public float slopeLimit { get; set; }
        public float stepOffset { get; set; }

        // True when the last Move ended on the ground.
        public bool isGrounded { get { return grounded; } }

        // Moves by motion; the feet stop on the ground, which makes the controller grounded.
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            grounded = p.y <= 0f;
            if (grounded)
                p.y = 0f;
            transform.position = p;
            return grounded ? CollisionFlags.Below : CollisionFlags.None;
        }

        internal override void Shape(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            float h = Mathf.Max(height * Mathf.Abs(s.y), 2f * r);
            a = transform.position + new Vector3(0f, r, 0f);
            b = transform.position + new Vector3(0f, h - r, 0f);
        }
    }
}
