using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 回归标记: takes the unit back to the last position a RecordPositionShift marked, and drops
    /// that mark. With no mark the unit stays where it is. The position given to the second
    /// constructor is not used: the mark decides where the unit goes.
    /// </summary>
    public sealed class ReplayPositionShiftImplement : ShiftImplement
    {
        public ReplayPositionShiftImplement(ReplayPositionShift shift, DomeUnitCore unit)
            : base(shift, unit)
        {
        }

        public ReplayPositionShiftImplement(ReplayPositionShift shift, DomeUnitCore unit, Vector3 target_pos)
            : base(shift, unit)
        {
        }

        public override void start()
        {
            base.start();
            if (unit.Action.shift_stacked_positions.Count > 0)
            {
                Vector4 mark = unit.Action.shift_stacked_positions.Pop();
                target = new Vector3(mark.x, mark.y, mark.z);
            }
        }
    }
}
