using UnityEngine;

namespace DomeShift
{
    /// <summary>
    /// 位移曲线 (DomeShift): the root motion of an action, from from to to over duration seconds starting at
    /// startTime, rising arcHeight in the middle. Velocity is the step since the last read, for
    /// CharacterController.Move.
    /// </summary>
    public class CurveHelper
    {
        private float start_time;
        private float duration;
        private Vector3 from;
        private Vector3 to;
        private float arc_height;
        private Vector3 last_pos;
        private bool is_done;

        public CurveHelper(float startTime, float duration, Vector3 from, Vector3 to, float arcHeight)
        {
            this.start_time = startTime;
            this.duration = duration;
            this.from = from;
            this.to = to;
            this.arc_height = arcHeight;
            last_pos = from;
        }

        public Vector3 Velocity
        {
            get
            {
                float t = duration > 0 ? (Time.time - start_time) / duration : 1f;
                if (t <= 0)
                    return Vector3.zero;
                if (t >= 1)
                {
                    t = 1;
                    is_done = true;
                }
                // A parabola through both ends: its top, at half time, is arc_height above the line.
                Vector3 pos = from + (to - from) * t + Vector3.up * (arc_height * 4f * t * (1f - t));
                Vector3 step = pos - last_pos;
                last_pos = pos;
                return step;
            }
        }

        public bool IsDone
        {
            get { return is_done; }
        }
    }
}
