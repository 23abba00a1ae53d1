using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 抵挡护盾效果: while it lasts, the unit parries up to count bullets of the listed skill types
    /// (all when the list is empty), each with a chance of rate thousandths. A parried bullet lands
    /// its parried hit in place of its hit, and the formula, worked out with the unit as attacker,
    /// is dealt back to the one who fired it.
    /// </summary>
    public sealed class ParryShieldElemImplement : ElemImplement
    {
        /// <summary>
        /// The parry shields up on each unit, oldest first.
        /// </summary>
        private static Dictionary<DomeUnitCore, List<ParryShieldElemImplement>> all_parries = new Dictionary<DomeUnitCore, List<ParryShieldElemImplement>>();

        private uint iBeginFrameo;
        private float start_time;
        private float time;
        private int count;
        private int rate;
        private string formula;
        private List<int> work_skills;
        private AegisAffair affair;

        public ParryShieldElemImplement(ParryShieldElem parryShieldElem, DomeUnitCore unit, uint begin_frameo)
        {
            elem_data = parryShieldElem;
            this.unit = unit;
            iBeginFrameo = begin_frameo;
            time = parryShieldElem.time;
            count = parryShieldElem.count;
            rate = parryShieldElem.rate;
            formula = parryShieldElem.formula;
            work_skills = new List<int>(parryShieldElem.work_skills);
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
                return ((ParryShieldElem)elem_data)._tex_id;
            }
        }
        public override int OverlayTime
        {
            get
            {
                return count;
            }
        }

        public override void start()
        {
            start_time = Time.time;
            List<ParryShieldElemImplement> parries;
            if (!all_parries.TryGetValue(unit, out parries))
            {
                parries = new List<ParryShieldElemImplement>();
                all_parries.Add(unit, parries);
            }
            parries.Add(this);
            if (time > 0)
            {
                affair = new AegisAffair();
                unit.AttachAffair(affair, iBeginFrameo, iBeginFrameo + (uint)Mathf.CeilToInt(time * 10));
            }
            PlayVisualEffect();
        }

        public override bool update(float delta)
        {
            if (count <= 0)
                return true;
            if (time == -1)
                return false;
            if (Time.time - start_time > time)
                return true;
            return false;
        }

        public override void finish()
        {
            List<ParryShieldElemImplement> parries;
            if (all_parries.TryGetValue(unit, out parries))
            {
                parries.Remove(this);
                if (parries.Count == 0)
                    all_parries.Remove(unit);
            }
            if (affair != null)
            {
                unit.FinishAffair(affair);
                affair = null;
            }
        }

        /// <summary>
        /// True when unit parries a bullet of skill_type fired by attacker. The first shield that
        /// covers the skill type and wins its roll uses up one parry and deals its formula to the
        /// attacker.
        /// </summary>
        public static bool Parry(DomeUnitCore unit, DomeUnitCore attacker, int skill_type)
        {
            List<ParryShieldElemImplement> parries;
            if (unit == null || !all_parries.TryGetValue(unit, out parries))
                return false;
            for (int i = 0; i < parries.Count; ++i)
            {
                ParryShieldElemImplement parry = parries[i];
                if (parry.count <= 0)
                    continue;
                if (parry.work_skills.Count > 0 && !parry.work_skills.Contains(skill_type))
                    continue;
                if (Random.Range(0, 1000) >= parry.rate)
                    continue;
                --parry.count;
                if (attacker != null && !attacker.IsDead && parry.formula != string.Empty && parry.formula != "-1")
                {
                    int value = Mathf.Max(1, System.Convert.ToInt32(FightManager.CalculatorValue(parry.formula, unit, attacker, null, null, 0)));
                    attacker.CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, -value, false);
                    DomeSceneCore.Instance.AppendUnitPromptMsg(attacker, new CombatPromptMsg(value, unit.uType, 1, false, true));
                }
                return true;
            }
            return false;
        }
    }
}
