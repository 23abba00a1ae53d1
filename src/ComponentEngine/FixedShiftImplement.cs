using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 固定位移: moves the unit by the shift's distance, taken in the unit's own facing (z
    /// forward, x right), or, given a position, in the facing towards that position. A hit turns
    /// its target to face the attacker first, so a negative z knocks it back.
    /// </summary>
    public sealed class FixedShiftImplement : ShiftImplement
    {
        public FixedShiftImplement(FixedShift shift, DomeUnitCore unit)
            : base(shift, unit)
        {
            target = unit.Transform.position + unit.Transform.rotation * shift.distance;
        }

        public FixedShiftImplement(FixedShift shift, DomeUnitCore unit, Vector3 target_pos)
            : base(shift, unit)
        {
            target = unit.Transform.position + FacingTo(target_pos) * shift.distance;
        }
    }
}
