using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 位移执行类: moves a unit from where it stood to target over the shift's time, through its
    /// CharacterController so walls stop it (unless the shift ignores collision, which
    /// ActionComponent handles by switching the unit's layer).
    /// </summary>
    public abstract class ShiftImplement
    {
        public BaseShift shift;
        public Vector3 target;
        public bool isDone;

        protected DomeUnitCore unit;
        protected float start_time;
        protected Vector3 start_pos;
        private Vector3 last_pos;

        protected ShiftImplement(BaseShift shift, DomeUnitCore unit)
        {
            this.shift = shift;
            this.unit = unit;
            start_pos = unit.Transform.position;
            target = start_pos;
        }

        /// <summary>
        /// Starts the motion from where the unit stands now.
        /// </summary>
        public virtual void start()
        {
            start_time = Time.time;
            start_pos = unit.Transform.position;
            last_pos = start_pos;
        }

        /// <summary>
        /// Moves the unit one step; true while the shift was still running this frame (the last
        /// step included), false once it is done. A shift of time 0 or less arrives at once.
        /// </summary>
        public virtual bool doUpdate(float dt)
        {
            if (isDone)
                return false;
            float progress = shift.time > 0 ? Mathf.Clamp01((Time.time - start_time) / shift.time) : 1f;
            Vector3 pos = start_pos + (CurrentTarget() - start_pos) * progress;
            if (unit.BaseGameObject && unit.BaseGameObject.activeSelf && unit.Controller)
            {
                unit.Controller.Move(pos - last_pos);
            }
            last_pos = pos;
            if (progress >= 1f)
                isDone = true;
            return true;
        }

        /// <summary>
        /// Where the unit is heading at this moment; most shifts head for the fixed target.
        /// </summary>
        protected virtual Vector3 CurrentTarget()
        {
            return target;
        }

        /// <summary>
        /// A rotation facing from the unit towards pos on the ground plane; the unit's own facing
        /// when pos is where it stands.
        /// </summary>
        protected Quaternion FacingTo(Vector3 pos)
        {
            Vector3 dir = pos - unit.Transform.position;
            dir.y = 0;
            if (dir.sqrMagnitude < 0.0001f)
                return unit.Transform.rotation;
            return Quaternion.LookRotation(dir);
        }
    }
}
