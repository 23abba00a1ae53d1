// Stands in for Unity's Physics: rays against sphere and capsule colliders and a flat ground at y = 0, and trigger events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Cast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            Vector3 d = end - start;
            return Cast(start, d, out hitInfo, d.magnitude, layerMask);
        }

        internal static IEnumerable<Collider> Colliders()
        {
            return GameObject.AllLive.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>();
        }

        // The nearest hit within maxDistance: the ground from above, or a non-trigger collider on a
        // layer in layerMask that does not hold the origin.
        static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
                return false;
            float best = float.PositiveInfinity;
            if (dir.y < 0f && origin.y >= 0f)
                best = origin.y / -dir.y;
            foreach (Collider c in Colliders())
            {
                // Trigger colliders are always skipped. In Unity, by default, queries hit
                // triggers, because Physics.queriesHitTriggers starts true.
                if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                c.Shape(out Vector3 a, out Vector3 b, out float r);
                float t = CapsuleHit(origin, dir, a, b, r);
                if (t >= 0f && t < best)
                    best = t;
            }
            if (best > maxDistance)
                return false;
            hitInfo.point = origin + dir * best;
            return true;
        }

        // Distance along the unit ray to where it enters the capsule a..b of radius r; -1 for a miss
        // or an origin inside.
        static float CapsuleHit(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r)
        {
            if ((o - Closest(a, b, o)).sqrMagnitude <= r * r)
                return -1f;
            float best = Mathf.Min(SphereHit(o, d, a, r), SphereHit(o, d, b, r));
            Vector3 ba = b - a, oa = o - a;
            float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
            float k = baba - bard * bard;
            if (k > 1E-8f)
            {
                float m = baba * Vector3.Dot(d, oa) - baoa * bard;
                float c = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
                float h = m * m - k * c;
                if (h >= 0f)
                {
                    float t = (-m - (float)Math.Sqrt(h)) / k;
                    float y = baoa + t * bard;
                    if (t >= 0f && y > 0f && y < baba)
                        best = Mathf.Min(best, t);
                }
            }
            return float.IsPositiveInfinity(best) ? -1f : best;
        }

        static float SphereHit(Vector3 o, Vector3 d, Vector3 center, float r)
        {
            Vector3 oc = o - center;
            float m = Vector3.Dot(oc, d), h = m * m - (oc.sqrMagnitude - r * r);
            if (h < 0f)
                return float.PositiveInfinity;
            float t = -m - (float)Math.Sqrt(h);
            return t >= 0f ? t : float.PositiveInfinity;
        }

        static Vector3 Closest(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float l = ab.sqrMagnitude;
            return l < 1E-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }

        // Once per FixedUpdate (EngineHost): trigger spheres against character controllers. A pair that
        // starts to overlap gets OnTriggerEnter on both objects, one that stops gets OnTriggerExit;
        // a pair whose collider is destroyed or made inactive is dropped without a message, as in Unity.
        internal static void Step()
        {
            List<Collider> all = Colliders().ToList();
            HashSet<Collider> live = new HashSet<Collider>(all);
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in all.Where(c => c.isTrigger))
            {
                // Only the trigger's end a and its radius count, so a capsule trigger is tested as
                // a sphere there. Unity tests the trigger's whole shape.
                trigger.Shape(out Vector3 ta, out Vector3 tb, out float tr);
                foreach (CharacterController body in all.OfType<CharacterController>())
                {
                    if (body.isTrigger || body.gameObject == trigger.gameObject)
                        continue;
                    body.Shape(out Vector3 ba, out Vector3 bb, out float br);
                    if ((ta - Closest(ba, bb, ta)).magnitude <= tr + br)
                        now.Add((trigger, body));
                }
            }
            // Pairs that stay in touch get no OnTriggerStay here. Unity sends it on each physics
            // step while they overlap.
            foreach ((Collider trigger, Collider body) in now)
            {
                if (!touching.Contains((trigger, body)))
                    Send("OnTriggerEnter", trigger, body);
            }
            foreach ((Collider trigger, Collider body) in touching)
            {
                if (!now.Contains((trigger, body)) && live.Contains(trigger) && live.Contains(body))
                    Send("OnTriggerExit", trigger, body);
            }
            touching = now;
        }

        static void Send(string message, Collider trigger, Collider body)
        {
            if (trigger)
                GameObject.SendMessageTo(trigger.gameObject, message, body);
            if (body)
                GameObject.SendMessageTo(body.gameObject, message, trigger);
        }
    }
}
