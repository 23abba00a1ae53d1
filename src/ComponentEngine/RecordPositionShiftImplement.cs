using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 标记瞬移: marks where the unit stands (on ActionComponent.shift_stacked_positions, w = the
    /// time of marking) and moves it by the shift's distance in its facing, or towards a given
    /// position, at most that far. A ReplayPositionShift brings it back to the mark.
    /// </summary>
    public sealed class RecordPositionShiftImplement : ShiftImplement
    {
        public RecordPositionShiftImplement(RecordPositionShift shift, DomeUnitCore unit)
            : base(shift, unit)
        {
            target = unit.Transform.position + unit.Transform.rotation * shift.distance;
        }

        public RecordPositionShiftImplement(RecordPositionShift shift, DomeUnitCore unit, Vector3 target_pos)
            : base(shift, unit)
        {
            Vector3 offset = target_pos - unit.Transform.position;
            offset.y = 0;
            float reach = shift.distance.magnitude;
            if (offset.magnitude > reach)
                offset = offset.normalized * reach;
            target = unit.Transform.position + offset;
        }

        public override void start()
        {
            Vector3 mark = unit.Transform.position;
            unit.Action.shift_stacked_positions.Push(new Vector4(mark.x, mark.y, mark.z, Time.time));
            base.start();
        }
    }
}
