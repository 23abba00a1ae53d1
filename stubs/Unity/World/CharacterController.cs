// Stands in for Unity's CharacterController: an upright capsule standing on its transform's position, moved over a flat ground at y = 0.
using System.Collections.Generic;
using System.Linq;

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

        // Moves by motion; the feet stop on the ground, which makes the controller grounded, and the body stops
        // short of a solid collider in the way, as far along the motion as it is clear.
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 from = transform.position;
            float r = radius * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.z));
            List<Collider> walls = Physics.Colliders().Where(c => !c.isTrigger && c.Blocks(from + motion, r) && !c.Blocks(from, r)).ToList();
            float clear = walls.Count == 0 ? 1f : 0f;
            for (float step = 0.5f; walls.Count > 0 && step > 0.001f; step *= 0.5f)
            {
                if (!walls.Any(c => c.Blocks(from + motion * (clear + step), r)))
                    clear += step;
            }
            Vector3 p = from + motion * clear;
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
