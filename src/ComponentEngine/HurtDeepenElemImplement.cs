using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 额外伤害效果: while it lasts (time -1: until removed), each hit the unit lands with one of the
    /// listed skill types on one of the listed unit types (any, when a list is empty) deals extra
    /// damage with a chance of rate_value thousandths. The formula is worked out with the hit's
    /// damage as extra.
    /// </summary>
    public sealed class HurtDeepenElemImplement : ElemImplement
    {
        private uint iBeginFrameo;
        private float start_time;
        private float time;
        private int rate_value;
        private string formula;
        private List<int> work_skills_type;
        private List<int> work_target_type;

        public HurtDeepenElemImplement(HurtDeepenElem hurtDeepenElem, DomeUnitCore unit, uint begin_frameo)
        {
            elem_data = hurtDeepenElem;
            this.unit = unit;
            iBeginFrameo = begin_frameo;
            time = hurtDeepenElem.time;
            rate_value = hurtDeepenElem.rate_value;
            formula = hurtDeepenElem.formula;
            work_skills_type = new List<int>(hurtDeepenElem.work_skills_type);
            work_target_type = new List<int>(hurtDeepenElem.work_target_type);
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
                return ((HurtDeepenElem)elem_data)._tex_id;
            }
        }

        public override void start()
        {
            start_time = Time.time;
            PlayVisualEffect();
        }

        public override bool update(float delta)
        {
            if (time == -1)
                return false;
            if (Time.time - start_time > time)
                return true;
            return false;
        }

        /// <summary>
        /// parms for EAttack is {final_value, skill_type}, as HurtElemImplement sends it.
        /// </summary>
        public override void check(ElemTriggerType type, DomeUnitCore attack, DomeUnitCore target, object[] parms)
        {
            if (type != ElemTriggerType.EAttack || attack != unit)
                return;
            if (target == null || target.IsDead)
                return;
            if (work_skills_type.Count > 0 && !work_skills_type.Contains((int)parms[1]))
                return;
            if (work_target_type.Count > 0 && !work_target_type.Contains((int)target.uType))
                return;
            if (Random.Range(0, 1000) >= rate_value)
                return;
            int value = Mathf.Max(1, System.Convert.ToInt32(FightManager.CalculatorValue(formula, attack, target, null, null, (int)parms[0])));
            target.CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, -value, false);
            DomeSceneCore.Instance.AppendUnitPromptMsg(target, new CombatPromptMsg(value, attack.uType, 1, false, true));
        }
    }
}
