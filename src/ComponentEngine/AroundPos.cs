using UnityEngine;
using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// Tracks angles around an actor, keyed by role id, so that nearby roles can be spread out
    /// around it.
    /// </summary>
    public class AroundPos
    {
        /// <summary>
        /// Positions closer than this distance count as the same slot.
        /// </summary>
        private const float MARGIN = 2f;//临近位置判定距离
        private Transform actor;
        private Dictionary<long, float> allRole;//role id， 角度
        /// <summary>
        /// An angle already in this list is not handed out a second time.
        /// </summary>
        private List<float> allPos;//按顺序排列假如已存在某角度，则不分配

        private Collider selfCollider;
        public AroundPos(Transform tr)
        {
            actor = tr;
            allRole = new Dictionary<long, float>();
            allPos = new List<float>();

            if (actor != null)
            {

            }
        }

        /// <summary>
        /// The point radius away from the actor where seeker should stand. Each seeker keeps the
        /// angle it got first, starting from the side it comes from; a new seeker's angle steps
        /// round, alternately right and left, until its point is at least MARGIN from every
        /// point handed out.
        /// </summary>
        public Vector3 GetPos(DomeUnitCore seeker, float radius)
        {
            float angle;
            if (!allRole.TryGetValue(seeker.iRealId, out angle))
            {
                Vector3 offset = seeker.Position.CurrPosition - actor.position;
                angle = (float)(System.Math.Atan2(offset.x, offset.z) * 180.0 / System.Math.PI);
                // The angle whose chord at this radius is MARGIN; a small circle gives half turns.
                float step = radius * 2f > MARGIN ? (float)(System.Math.Asin(MARGIN / (radius * 2f)) * 360.0 / System.Math.PI) : 180f;
                float start = angle;
                for (int i = 1; i <= 360f / step && IsTaken(angle, step); i++)
                {
                    angle = start + ((i % 2 == 1) ? 1 : -1) * ((i + 1) / 2) * step;
                }
                allRole.Add(seeker.iRealId, angle);
                allPos.Add(angle);
            }
            return actor.position + Quaternion.Euler(0f, angle, 0f) * Vector3.forward * radius;
        }

        private bool IsTaken(float angle, float step)
        {
            foreach (float pos in allPos)
            {
                // The turn between the two angles, 0 to 180.
                float turn = Mathf.Abs(pos - angle) % 360f;
                if (Mathf.Min(turn, 360f - turn) < step)
                    return true;
            }
            return false;
        }
    }

}
