using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 减伤护盾效果: while it lasts, hits on the unit from the listed unit types (all types when the
    /// list is empty) are lowered. The formula is worked out once, at start, on the unit itself:
    /// ERate takes that many thousandths off each hit, EAbsorb soaks up that much damage in all
    /// and ends the shield when used up.
    /// </summary>
    public sealed class ShieldElemImplement : ElemImplement
    {
        /// <summary>
        /// The shields up on each unit, oldest first; CalcShieldDamage runs a hit through them.
        /// </summary>
        private static Dictionary<DomeUnitCore, List<ShieldElemImplement>> all_shields = new Dictionary<DomeUnitCore, List<ShieldElemImplement>>();

        private uint iBeginFrameo;
        private float start_time;
        private float time;
        private string formula;
        private ShieldType type;
        private List<int> work_target_type;
        private int iValue;
        private ShieldAffair affair;

        public ShieldElemImplement(ShieldElem shieldElem, DomeUnitCore unit, uint begin_frameo)
        {
            elem_data = shieldElem;
            this.unit = unit;
            iBeginFrameo = begin_frameo;
            time = shieldElem.time;
            formula = shieldElem.formual;
            type = shieldElem.type;
            work_target_type = new List<int>(shieldElem.work_target_type);
        }

        public override float Duration
        {
            get
            {
                return time;
            }
        }
        public override int TexId
        {
            get
            {
                return ((ShieldElem)elem_data)._tex_id;
            }
        }

        public override void start()
        {
            start_time = Time.time;
            iValue = Mathf.Max(0, System.Convert.ToInt32(FightManager.CalculatorValue(formula, unit, unit, null, null, 0)));
            List<ShieldElemImplement> shields;
            if (!all_shields.TryGetValue(unit, out shields))
            {
                shields = new List<ShieldElemImplement>();
                all_shields.Add(unit, shields);
            }
            shields.Add(this);
            // The shield shows in the unit's affair state for its time (ten frames a second); one
            // without an end (-1) is not put there.
            if (time > 0)
            {
                affair = new ShieldAffair();
                unit.AttachAffair(affair, iBeginFrameo, iBeginFrameo + (uint)Mathf.CeilToInt(time * 10));
            }
            PlayVisualEffect();
        }

        public override bool update(float delta)
        {
            if (type == ShieldType.EAbsorb && iValue <= 0)
                return true;
            if (time == -1)
                return false;
            if (Time.time - start_time > time)
                return true;
            return false;
        }

        public override void finish()
        {
            List<ShieldElemImplement> shields;
            if (all_shields.TryGetValue(unit, out shields))
            {
                shields.Remove(this);
                if (shields.Count == 0)
                    all_shields.Remove(unit);
            }
            if (affair != null)
            {
                unit.FinishAffair(affair);
                affair = null;
            }
        }

        /// <summary>
        /// Lowers value, a hit on unit from attacker, by the shields unit has up; this is what
        /// CombatPartComponent.CalcShieldDamage does. For example a 300 ERate shield makes 1000 into
        /// 700, and an EAbsorb shield with 500 left then takes all of it and keeps 0.
        /// </summary>
        public static void CalcShieldDamage(DomeUnitCore unit, ref int value, DomeUnitCore attacker)
        {
            List<ShieldElemImplement> shields;
            if (unit == null || value <= 0 || !all_shields.TryGetValue(unit, out shields))
                return;
            for (int i = 0; i < shields.Count && value > 0; ++i)
            {
                ShieldElemImplement shield = shields[i];
                if (shield.work_target_type.Count > 0 && (attacker == null || !shield.work_target_type.Contains((int)attacker.uType)))
                    continue;
                if (shield.type == ShieldType.ERate)
                {
                    value -= value * Mathf.Clamp(shield.iValue, 0, 1000) / 1000;
                }
                else
                {
                    int take = Mathf.Min(value, shield.iValue);
                    value -= take;
                    shield.iValue -= take;
                }
            }
        }
    }
}
