using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 拉取: pulls the unit to just in front of the attacker (the two controllers touching), or to
    /// a given position.
    /// </summary>
    public sealed class GrabShiftImplement : ShiftImplement
    {
        public GrabShiftImplement(GrabShift shift, DomeUnitCore unit, DomeUnitCore attacker)
            : base(shift, unit)
        {
            if (attacker && attacker.Transform)
            {
                Vector3 dir = unit.Transform.position - attacker.Transform.position;
                dir.y = 0;
                if (dir.sqrMagnitude < 0.0001f)
                    dir = attacker.Transform.forward;
                float gap = (unit.Controller ? unit.Controller.radius : 0) + (attacker.Controller ? attacker.Controller.radius : 0);
                target = attacker.Transform.position + dir.normalized * gap;
                target.y = unit.Transform.position.y;
            }
        }

        public GrabShiftImplement(GrabShift shift, DomeUnitCore unit, Vector3 target_pos)
            : base(shift, unit)
        {
            target = target_pos;
        }
    }
}
