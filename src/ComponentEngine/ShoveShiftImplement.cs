using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 平推: the attacker shoves the unit ahead of itself. For the shift's time the unit keeps the
    /// place in front of the attacker where the shove found it, so it moves as the attacker moves.
    /// Given a position, the unit is shoved there instead.
    /// </summary>
    public sealed class ShoveShiftImplement : ShiftImplement
    {
        private DomeUnitCore attacker;
        private Vector3 local_offset;

        public ShoveShiftImplement(ShoveShift shift, DomeUnitCore unit, DomeUnitCore attacker)
            : base(shift, unit)
        {
            this.attacker = attacker;
            if (attacker && attacker.Transform)
            {
                local_offset = Quaternion.Inverse(attacker.Transform.rotation) * (unit.Transform.position - attacker.Transform.position);
            }
            target = CurrentTarget();
        }

        public ShoveShiftImplement(ShoveShift shift, DomeUnitCore unit, DomeUnitCore attacker, Vector3 target_pos)
            : base(shift, unit)
        {
            target = target_pos;
        }

        protected override Vector3 CurrentTarget()
        {
            if (attacker && attacker.Transform)
            {
                return attacker.Transform.position + attacker.Transform.rotation * local_offset;
            }
            return target;
        }

        public override bool doUpdate(float dt)
        {
            if (attacker && attacker.Transform)
            {
                target = CurrentTarget();
            }
            return base.doUpdate(dt);
        }
    }
}
