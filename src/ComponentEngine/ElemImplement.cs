/*
 * Runs combat effect elements on units: each class is built from a config element, the affected
 * unit and any attacker, skill or bullet. start applies the effect. update returns true once it
 * has run its course, and finish or reset undo or clear what start set. Damage and healing change
 * HP at once through FightManager formulas, while timed buffs and debuffs add attribute bonuses
 * keyed off iAffairRefid. ContinuousHurtElemImplement and TriggerBuffElemImplement react to
 * trigger events in check, push child elements onto the struck unit through ElemModify, and track
 * stack counts per target. Speed changes combine through a static per-unit list of multipliers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// 效果元素执行类
    /// </summary>
    public abstract class ElemImplement
    {
        /// <summary>
        /// Base key for this element's attribute bonuses: the buff and debuff classes below add 1
        /// to 3 for their separate formulas, and child elements spawned by stacking parents get
        /// this value plus 100.
        /// </summary>
        public int iAffairRefid;
        /// <summary>
        /// Config element behind this implementation; PlayVisualEffect reads its _vfx list and the
        /// elem property returns it, so both give nothing when a constructor leaves it null.
        /// </summary>
        protected BaseElem elem_data;
        /// <summary>
        /// Unit the effect acts on; SpecialElemImplement stores the attacker here and keeps the
        /// target separately.
        /// </summary>
        protected DomeUnitCore unit;
        /// <summary>
        /// Filled by stacking parents as { accumulated value, stack count }, the same order the
        /// overlay overrides read as parms[0] and parms[1].
        /// </summary>
        public object[] overlay_parms;

        /// <summary>
        /// Applies the effect once; instant classes do all their work here.
        /// </summary>
        public abstract void start();

        /// <summary>
        /// Per-frame tick; true means the element is finished, false keeps it running, and classes
        /// with a time of -1 return false indefinitely.
        /// </summary>
        public abstract bool update(float delta);

        /// <summary>
        /// Finds the effect list by testing the config type down this chain, where the first match
        /// wins. If one of these types derives from another, the earlier test decides. A type that
        /// matches none of them leaves vfxs null, and nothing plays.
        /// </summary>
        public void PlayVisualEffect()
        {
            if (elem_data != null)
            {
                List<VisualEffect> vfxs = null;
                if(elem_data is HurtBuffElem)
                {
                    vfxs = ((HurtBuffElem)elem_data)._vfx;
                }
                else if(elem_data is SlowDownElem)
                {
                    vfxs = ((SlowDownElem)elem_data)._vfx;
                }
                else if(elem_data is SpeedUpElem)
                {
                    vfxs = ((SpeedUpElem)elem_data)._vfx;
                }
                else if(elem_data is CureBuffElem)
                {
                    vfxs = ((CureBuffElem)elem_data)._vfx;
                }
                else if(elem_data is BuffElem)
                {
                    vfxs = ((BuffElem)elem_data)._vfx;
                }
                else if(elem_data is DebuffElem)
                {
                    vfxs = ((DebuffElem)elem_data)._vfx;
                }
                else if(elem_data is StunElem)
                {
                    vfxs = ((StunElem)elem_data)._vfx;
                }
                else if(elem_data is FreezeElem)
                {
                    vfxs = ((FreezeElem)elem_data)._vfx;
                }
                else if(elem_data is EnchainElem)
                {
                    vfxs = ((EnchainElem)elem_data)._vfx;
                }
                else if(elem_data is SilenceElem)
                {
                    vfxs = ((SilenceElem)elem_data)._vfx;
                }
                else if(elem_data is SummonElem)
                {
                    vfxs = ((SummonElem)elem_data)._vfx;
                }
                else if(elem_data is ShieldElem)
                {
                    vfxs = ((ShieldElem)elem_data)._vfx;
                }
                else if(elem_data is ParryShieldElem)
                {
                    vfxs = ((ParryShieldElem)elem_data)._vfx;
                }
                else if(elem_data is HurtDeepenElem)
                {
                    vfxs = ((HurtDeepenElem)elem_data)._vfx;
                }
                else if(elem_data is BunshinElem)
                {
                    vfxs = ((BunshinElem)elem_data)._vfx;
                }
                else if(elem_data is InvisableElem)
                {
                    vfxs = ((InvisableElem)elem_data)._vfx;
                }
                if(vfxs != null)
                {
                    for(int i = 0; i < vfxs.Count; i++)
                    {
                        // Every listed effect is played as a hit effect on the unit's transform at
                        // the unit's real scale, with no source passed.
                        VisualManager.Instance.PlayVisualEffect(null, unit.Transform, vfxs[i], VisualType.EHit, unit.RealScale);
                    }
                }
            }
        }
        /// <summary>
        /// 效果元素触发（一帧一次）
        /// </summary>
        public virtual void check(ElemTriggerType type, DomeUnitCore attack, DomeUnitCore target, object[] parms)
        {
        }

        /// <summary>
        /// 效果元素结束调用
        /// </summary>
        public virtual void finish()
        {
            // Overrides that do not call base leave IsDone untouched; of the classes here only
            // SpeedElemImplement chains to this.
            IsDone = true;
        }

        /// <summary>
        /// 效果元素重置
        /// </summary>
        public virtual bool reset()
        {
            // The default reports true; the stacking parents clear their per-target tables and
            // return false instead.
            return true;
        }

        /// <summary>
        /// Default ignores stacking data; HurtBuffElemImplement and the trigger form of
        /// BuffElemImplement take over the accumulated value and count.
        /// </summary>
        public virtual void overlay(object[] parms) { }

        public bool IsDone
        {
            get;
            set;
        }

        /// <summary>
        /// Zero for instant elements; timed subclasses return seconds, computed as interval times
        /// count or as the configured time.
        /// </summary>
        public virtual float Duration
        {
            get
            {
                return 0;
            }
        }
        /// <summary>
        /// -1 stands for no icon unless a subclass supplies its config's _tex_id.
        /// </summary>
        public virtual int TexId
        {
            get
            {
                return -1;
            }
        }
        /// <summary>
        /// -1 by default; stacking children start at 1 and take the parent's count through overlay.
        /// </summary>
        public virtual int OverlayTime
        {
            get
            {
                return -1;
            }
        }
        public virtual BaseElem elem
        {
            get
            {
                return elem_data;
            }
        }

        /// <summary>
        /// Lets callers write if (impl) as a plain reference null test; ReferenceEquals checks the
        /// reference itself and calls no user-defined equality.
        /// </summary>
        public static implicit operator bool(ElemImplement exists)
        {
            return !object.ReferenceEquals(exists, null);
        }
    }

    /// <summary>
    /// 效果元素伤害计算执行类
    /// </summary>
    public sealed class HurtElemImplement : ElemImplement
    {
        private string formula;
        private string impact_formula;
        private int hurt_type;
        private DomeUnitCore attacker;
        private SkillHelper skill;
        private Bullet bullet;
        /// <summary>
        /// Copies the formulas and hurt type from the config and keeps the attacker, skill and
        /// bullet, because start evaluates both formulas against them.
        /// </summary>
        public HurtElemImplement(HurtElem hurtElem, DomeUnitCore unit, DomeUnitCore attacker, SkillHelper skill, Bullet bullet)
        {
            elem_data = hurtElem;
            formula = hurtElem.formula;
            this.unit = unit;
            this.attacker = attacker;
            this.skill = skill;
            this.bullet = bullet;
            impact_formula = hurtElem.impact_formula;
            hurt_type = hurtElem.hurt_type;
        }

        public override void start()
        {
            // Convert.ToInt32 rounds to nearest with halves to even, and Mathf.Max floors the
            // result at 1, so 0.4 becomes 0 and then 1, and 2.5 becomes 2.
            int value = Mathf.Max(1, System.Convert.ToInt32(FightManager.CalculatorValue(formula, attacker, unit, skill, bullet, 0)));
            if (unit.IsDead || value <= 0)
                return;
            // A living unit already at zero HP takes no further hit, so no passives or prompts
            // fire for it.
            if (unit.CombatPart.iCurrHp <= 0)
                return;

            int final_value = value;
            // Player, monster and pet attackers go through the full pipeline below; any other
            // attacker type only passes through shields in the else branch.
            if ( attacker.uType == EUnitType.EPlayer || attacker.uType == EUnitType.EMonster || attacker.uType == EUnitType.EPet)
            {
                float multiple = 0;
                // CalcBaseDamage fills multiple and may change value by ref; the code below treats
                // any multiple other than 1000 as a critical hit for ECrit, the HP change flag and
                // the prompt.
                attacker.CombatPart.CalcBaseDamage(ref multiple, ref value, unit.CombatPart, skill.skill_type);

                //护甲计算
                int iImpactVal = Mathf.Max(1, System.Convert.ToInt32(FightManager.CalculatorValue(impact_formula, attacker, unit, skill, bullet, 0)));
                // Armor is lowered by the impact formula, floored at 1, before CalcFinalDamage
                // runs, so any armor read there already sees the reduction.
                unit.CombatPart.ChangeAttribute(EnumAttrType.iCurrArmor, -iImpactVal, false);

                //最终伤害
                final_value = unit.CombatPart.CalcFinalDamage(attacker.CombatPart, value, skill.skill_type);

                // Shields can absorb part or all of the final damage through the ref argument
                // before it reaches HP.
                unit.CombatPart.CalcShieldDamage(ref final_value, attacker);

                // Extra ability damage applies only when skill_type is 0 and goes through shields
                // on its own, separately from the main hit.
                int iExtraVal = 0;
                if (skill.skill_type == 0)
                {
                    iExtraVal = unit.CombatPart.CalcExtraAbilityDamage(attacker.CombatPart);
                    unit.CombatPart.CalcShieldDamage(ref iExtraVal, attacker);
                }

                // Hurt-time conditions are checked only when the local player's unit takes the
                // hit.
                if(unit.iRealId == DomeSceneCore.Instance.LocalPlayerId)
                {
                    DomeSceneCore.Instance.CheckCondition(EConditionType.EHurtTimeLessThan, null);
                }
                // The target's passives get EHurt with { damage, hurt_type }, and the attacker's
                // get EAttack with { damage, skill_type }; ContinuousHurtElemImplement.check reads
                // exactly these two slots.
                unit.CombatPart.CheckPassivityElem(ElemTriggerType.EHurt, attacker, unit, new object[] { final_value, hurt_type });
                attacker.CombatPart.CheckPassivityElem(ElemTriggerType.EAttack, attacker, unit, new object[] { final_value, skill.skill_type });

                if (multiple != 1000f)
                    attacker.CombatPart.CheckPassivityElem(ElemTriggerType.ECrit, attacker, unit, new object[] { final_value });

                // Main and extra damage come off HP in one change and add to hatred together, so
                // final 80 plus extra 20 removes 100 HP and adds 100 hatred.
                if(final_value + iExtraVal > 0)
                {
                    unit.CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, -final_value - iExtraVal, multiple != 1000f);
                    if(unit.AI != null)
                    {
                        unit.AI.ModifyHatred(attacker, final_value + iExtraVal);
                    }
                }

                // 攻击数值提示
                if (final_value > 0)
                {
                    // A nonzero hurt_type shows as prompt category 1 without a crit mark; type 0
                    // shows as category 0 with the crit flag. Extra damage gets its own category 1
                    // prompt below.
                    if (hurt_type != 0)
                        DomeSceneCore.Instance.AppendUnitPromptMsg(unit, new CombatPromptMsg(final_value, attacker.uType, 1, false, true));
                    else
                        DomeSceneCore.Instance.AppendUnitPromptMsg(unit, new CombatPromptMsg(final_value, attacker.uType, 0, multiple != 1000f, true));
                }
                if (iExtraVal > 0)
                {
                    DomeSceneCore.Instance.AppendUnitPromptMsg(unit, new CombatPromptMsg(iExtraVal, attacker.uType, 1, false, true));
                }
            }
            else
            {
                // Other attacker types skip base damage, armor, passives and crit, and only
                // shields stand between the formula value and HP.
                unit.CombatPart.CalcShieldDamage(ref final_value, attacker);
                if(final_value > 0)
                {
                    unit.CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, -final_value, false);
                    // 攻击数值提示
                    DomeSceneCore.Instance.AppendUnitPromptMsg(unit, new CombatPromptMsg(final_value, attacker.uType, 0, false, true));
                    // 伤害仇恨值
                    if (unit.AI != null)
                    {
                        unit.AI.ModifyHatred(attacker, final_value);
                    }
                }
            }
        }

        /// <summary>
        /// All damage lands in start, so the element is done on its first tick.
        /// </summary>
        public override bool update(float delta)
        {
            return true;
        }
    }

    /// <summary>
    /// 治疗效果元素执行类
    /// </summary>
    public sealed class CureElemImplement : ElemImplement
    {
        private string formula;
        private string formula_energy;
        private DomeUnitCore attacker;
        private SkillHelper skill;
        private Bullet bullet;
        public CureElemImplement(CureElem cureElem, DomeUnitCore unit, DomeUnitCore attacker, SkillHelper skill, Bullet bullet)
        {
            // The formulas are read here, and start evaluates them against the attacker, skill and
            // bullet kept alongside.
            formula = cureElem.formula;
            this.unit = unit;
            this.attacker = attacker;
            this.skill = skill;
            this.bullet = bullet;
            formula_energy = cureElem.formula_energy;
			elem_data = cureElem;
        }

        public override void start()
        {
            // A dead unit gets neither HP nor energy.
            if (unit.IsDead)
                return;
            int value = 0;
			// An empty string or "-1" disables this part; otherwise the heal is rounded to int and
			// floored at 1, then added to HP with a prompt whose last flag is false, unlike the
			// damage prompts.
			if (formula != string.Empty && formula != "-1")
			{
                value = Mathf.Max(1, System.Convert.ToInt32(FightManager.CalculatorValue(formula, attacker, unit, skill, bullet, 0)));
				unit.CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, value, false);
                DomeSceneCore.Instance.AppendUnitPromptMsg(unit, new CombatPromptMsg(value, attacker.uType, 0, false, false));
			}
			
            // Energy restores separately under the same disable rule and shows as prompt category
            // -1; value is reused and overwritten here.
            if (formula_energy != string.Empty && formula_energy != "-1")
            {
                value = Mathf.Max(1, System.Convert.ToInt32(FightManager.CalculatorValue(formula_energy, attacker, unit, skill, bullet, 0)));
                unit.CombatPart.ChangeAttribute(EnumAttrType.iCurEnergy, value, false);
                DomeSceneCore.Instance.AppendUnitPromptMsg(unit, new CombatPromptMsg(value, attacker.uType, -1, false, false));
            }
        }

        public override bool update(float delta)
        {
            return true;
        }
    }

    /// <summary>
    /// 特殊效果元素执行类
    /// </summary>
    public sealed class SpecialElemImplement : ElemImplement
    {
        /// <summary>
        /// Only the config's ID is kept and handed to the hook; elem_data stays null, so no visual
        /// effect plays and elem returns null.
        /// </summary>
        int iElemId;
        SkillHelper skill;
        private DomeUnitCore target;

        /// <summary>
        /// Static hook shared by all instances; while it is null, start does nothing.
        /// </summary>
        public static OnSpecialElem onSpecialElem;

        public delegate void OnSpecialElem(int id, DomeUnitCore attacker, DomeUnitCore target, SkillHelper skill, SpecialElemEnd end);

        public SpecialElemImplement(
            SpecialElem specialElem,
            DomeUnitCore attacker,
            DomeUnitCore target,
            SkillHelper skill)
        {
            this.iElemId = specialElem.ID;
            this.skill = skill;
            this.unit = attacker;
            this.target = target;
        }

        public override void start()
        {
            // finish is passed as the end callback, and because finish is overridden empty,
            // calling it leaves IsDone unchanged.
            if (onSpecialElem != null) onSpecialElem(iElemId, unit, target, skill, finish);
        }

        /// <summary>
        /// Empty on purpose of the override: the base version, which would set IsDone, is not
        /// called.
        /// </summary>
        public override void finish()
        {
        }

        /// <summary>
        /// Reports done at once; any ongoing behaviour belongs to whatever handles the hook.
        /// </summary>
        public override bool update(float delta)
        {
            return true;
        }

        public delegate void SpecialElemEnd();
    }

    /// <summary>
    /// 持续伤害效果元素执行类
    /// </summary>
    public sealed class HurtBuffElemImplement : ElemImplement
    {
        /// <summary>
        /// Damage per tick; overlay replaces it with the stacked total.
        /// </summary>
        public int iValue;
        /// <summary>
        /// True only for the first constructor, where the per-tick value is fixed; the config
        /// constructor leaves it false, so update recomputes the value from formula each tick.
        /// </summary>
        private bool fixed_value;
        private float fInterval;
        private int iTime;
        private float start_time;
        private int iCurrTime;
        private uint iBeginFrameo;
        private string formula;
        private EUnitType attack_type;
        private int _tex_id;
        /// <summary>
        /// Stack count reported through OverlayTime; it starts at 1 in the fixed-value constructor.
        /// </summary>
        private int oveylay_time;
        /// <summary>
        /// Used by ContinuousHurtElemImplement for child effects: elem_data stays null, so start
        /// plays no visual effect and elem returns null.
        /// </summary>
        public HurtBuffElemImplement(int value, ContinuousHurtElem elem, EUnitType attack_type, DomeUnitCore unit)
        {
            this.fixed_value = true;
            this.iValue = value;
            this.attack_type = attack_type;
            this.fInterval = elem.work_interval;
            this.iTime = elem.work_times;
            this._tex_id = elem._tex_id;
            this.oveylay_time = 1;
            this.unit = unit;
        }

        /// <summary>
        /// Config form: damage comes from formula per tick, and the attacker is used only for its
        /// unit type in prompts.
        /// </summary>
        public HurtBuffElemImplement(HurtBuffElem hurtBuffElem, DomeUnitCore unit, DomeUnitCore attack, uint begin_frameo)
        {
            elem_data = hurtBuffElem;
            this.unit = unit;
            fInterval = hurtBuffElem.work_interval;
            iTime = hurtBuffElem.work_times;
            iBeginFrameo = begin_frameo;
            formula = hurtBuffElem.formula;
            attack_type = attack.uType;
            _tex_id = hurtBuffElem._tex_id;
        }
        /// <summary>
        /// For example, an interval of 0.5 with 6 ticks gives 3 seconds; a count of -1 gives a
        /// negative value.
        /// </summary>
        public override float Duration
        {
            get
            {
                return fInterval * iTime;
            }
        }

        public override int TexId
        {
            get
            {
                return _tex_id;
            }
        }
        public override int OverlayTime
        {
            get
            {
                return oveylay_time;
            }
        }
        public override void start()
        {
            start_time = Time.time;
            PlayVisualEffect();
        }

        public override bool update(float delta)
        {
            // A count of -1 means unlimited ticks; otherwise the element is done once the count is
            // reached.
            if (iTime != -1 && iCurrTime >= iTime)
                return true;
            // While the unit is dead the element keeps reporting not-done and deals no damage.
            if (unit.IsDead)
                return false;
            // start_time is reset to the current time after each tick, so with a non-negative
            // interval the loop runs at most once per call and the overshoot is dropped. With a 1
            // second interval, a tick at 1.3 seconds pushes the next one past 2.3 seconds.
            while (Time.time - start_time > fInterval)
            {
                if (!fixed_value)
                {
                    // Recomputed with no attacker, skill or bullet, so the formula sees only the
                    // affected unit; the result is floored at 1.
                    this.iValue = Mathf.Max(1, System.Convert.ToInt32(FightManager.CalculatorValue(formula, null, unit, null, null, 0)));
                    // 攻击数值提示
                    DomeSceneCore.Instance.AppendUnitPromptMsg(unit, new CombatPromptMsg(Mathf.Abs(iValue), this.attack_type, 0, false, true));
                    unit.CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, -iValue, false);
                }
                else
                {
                    // 攻击数值提示
                    DomeSceneCore.Instance.AppendUnitPromptMsg(unit, new CombatPromptMsg(Mathf.Abs(iValue), this.attack_type, 0, false, true));
                    unit.CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, -iValue, false);
                }
                start_time = Time.time;
                if(iTime != -1)
                {
                    iCurrTime += 1;
                    if (iCurrTime >= iTime)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unboxes the parent's { total, count }; both must be boxed ints, and the total replaces
        /// the per-tick damage rather than adding to it.
        /// </summary>
        public override void overlay(object[] parms)
        {
            iValue = (int)parms[0];
            oveylay_time = (int)parms[1];
        }
    }

    /// <summary>
    /// 持续伤害效果元素执行类
    /// </summary>
    public sealed class ContinuousHurtElemImplement : ElemImplement
    {
        private float fInterval;
        private int iTime;
        private float start_time;
        private int iCurrTime;
        private uint iBeginFrameo;
        private string formula;
        /// <summary>
        /// Skill filter: an empty list accepts every attack, otherwise parms[1] must be in it.
        /// </summary>
        private List<int> work_skills;
        /// <summary>
        /// Upper limit on stacks per target.
        /// </summary>
        private int iOverylyingCount;
        /// <summary>
        /// Accumulated child damage per target, paired with hurts_overlying, which counts that
        /// target's stacks.
        /// </summary>
        private Dictionary<DomeUnitCore, int> hurts_list = new Dictionary<DomeUnitCore, int>();
        private Dictionary<DomeUnitCore, int> hurts_overlying = new Dictionary<DomeUnitCore, int>();
        public ContinuousHurtElemImplement(ContinuousHurtElem continuousHurtElem, DomeUnitCore unit, uint begin_frameo)
        {
            elem_data = continuousHurtElem;
            this.unit = unit;
            fInterval = continuousHurtElem.work_interval;
            iTime = continuousHurtElem.work_times;
            iBeginFrameo = begin_frameo;
            formula = continuousHurtElem.formula;
            iOverylyingCount = continuousHurtElem.overlying_count;
            // Copied so the filter does not share the config's list.
            work_skills = new List<int>(continuousHurtElem.work_skills);

        }
        public override float Duration
        {
            get
            {
                return fInterval * iTime;
            }
        }

        public override void start()
        {
            start_time = Time.time;
            PlayVisualEffect();
        }

        public override bool update(float delta)
        {
            // A count of -1 makes this parent permanent; otherwise it ends by elapsed time, not by
            // counting ticks.
            if (iTime == -1)
                return false;
            if (Time.time - start_time > this.Duration)
                return true;
            return false;
        }

        /// <summary>
        /// Reacts only to EAttack. In the call from HurtElemImplement, parms[0] is the final damage
        /// and parms[1] is the skill_type, which is matched against work_skills.
        /// </summary>
        public override void check(ElemTriggerType type, DomeUnitCore attack, DomeUnitCore target, object[] parms)
        {
            if (type != ElemTriggerType.EAttack)
                return;
            if (attack.IsDead)
                return;
            if (work_skills.Count > 0 && !work_skills.Contains((int)parms[1]))
                return;
            // The dealt damage goes into the formula as its last argument, with the attacker as
            // source and this unit as target; the result is floored at 1.
            int value = Mathf.Max(1, System.Convert.ToInt32(FightManager.CalculatorValue(formula, attack, unit, null, null, (int)parms[0])));
            // The child deals fixed damage to the struck unit under this element's ref id plus
            // 100, so all stacks on one target share a key.
            HurtBuffElemImplement impl = new HurtBuffElemImplement(value, (ContinuousHurtElem)elem, attack.uType, target);
            impl.iAffairRefid = iAffairRefid + 100;
            // With a cap of 3, hits worth 10 and 12 give totals 10 and then 22, with stacks 1 and
            // 2. The second call carries { 22, 2 }, a fourth hit is ignored, and the first hit
            // sends no overlay_parms.
            if (hurts_list.ContainsKey(target))
            {
                if (hurts_overlying[target] >= iOverylyingCount)
                    return;
                hurts_list[target] += value;
                hurts_overlying[target] += 1;
                impl.overlay_parms = new object[] { hurts_list[target], hurts_overlying[target] };
                target.CombatPart.ElemModify(impl, true);
            }
            else
            {
                hurts_list.Add(target, value);
                hurts_overlying.Add(target, 1);
                target.CombatPart.ElemModify(impl, true);
            }
        }

        /// <summary>
        /// Clears stack tracking so a later application starts fresh; IsDone is not set here.
        /// </summary>
        public override void finish()
        {
            hurts_list.Clear();
            hurts_overlying.Clear();
        }

        /// <summary>
        /// Same clearing as finish, reporting false.
        /// </summary>
        public override bool reset()
        {
            hurts_list.Clear();
            hurts_overlying.Clear();
            return false;
        }
    }

    /// <summary>
    /// 持续治疗效果元素执行类
    /// </summary>
    public sealed class CureBuffElemImplement : ElemImplement
    {
        public int iValue;
        private float fInterval;
        private float start_time;
        private int iTime;
        private int iCurrTime;
        /// <summary>
        /// Advanced each tick in steps of the interval times 10.
        /// </summary>
        private uint iBeginFrameo;
        private string formula;
        public CureBuffElemImplement(CureBuffElem cureBuffElem, DomeUnitCore unit, uint begin_frameo)
        {
            elem_data = cureBuffElem;
            this.unit = unit;
            fInterval = cureBuffElem.work_interval;
            iTime = cureBuffElem.work_times;
            iBeginFrameo = begin_frameo;
            this.formula = cureBuffElem.formula;
        }
        public override float Duration
        {
            get
            {
                return fInterval * iTime;
            }
        }
        public override int TexId
        {
            get
            {
                return ((CureBuffElem)elem_data)._tex_id;
            }
        }
        /// <summary>
        /// Only records the start time and plays the visuals; healing happens per tick in update.
        /// </summary>
        public override void start()
        {
            start_time = Time.time;
            PlayVisualEffect();
        }

        public override bool update(float delta)
        {
            // Done once the tick count is reached; unlike the damage version there is no -1 case.
            if (iCurrTime >= iTime)
                return true;
            while (Time.time - start_time > fInterval)
            {
                // Each tick's heal is recomputed from the formula with only the unit as context,
                // rounded and floored at 1.
                this.iValue = Mathf.Max(1, System.Convert.ToInt32(FightManager.CalculatorValue(formula, null, unit, null, null, 0)));
                // 攻击数值提示
                DomeSceneCore.Instance.AppendUnitPromptMsg(unit, new CombatPromptMsg(Mathf.Abs(iValue), unit.uType, 0, false, true));
                unit.CombatPart.ChangeAttribute(EnumAttrType.iCurrHp, iValue, false);

                // The interval is scaled by 10 and truncated, so 0.5 seconds advances the stored
                // frame by 5.
                iBeginFrameo += (uint)(fInterval * 10);
                iCurrTime += 1;
                start_time = Time.time;
                if (iCurrTime >= iTime)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 触发buff效果元素执行类
    /// </summary>
    public sealed class TriggerBuffElemImplement : ElemImplement
    {
        public string formula;
        private float time;
        private float start_time;
        private uint iBeginFrameo;
        /// <summary>
        /// The trigger type this buff responds to; check ignores all others.
        /// </summary>
        private ElemTriggerType Type;
        private int iOvelyingCount;
        /// <summary>
        /// Chooses between the attacking and the struck unit as the receiver of the child buff.
        /// </summary>
        private BulletTarget targetType;
        private EnumAttrType attrType;
        private Dictionary<DomeUnitCore, int> hurts_list = new Dictionary<DomeUnitCore, int>();
        private Dictionary<DomeUnitCore, int> hurts_overlying = new Dictionary<DomeUnitCore, int>();
        public TriggerBuffElemImplement(TriggerBuffElem triggerBuffElem, DomeUnitCore unit, uint begin_frameo)
        {
            formula = triggerBuffElem.formula;
            elem_data = triggerBuffElem;
            this.unit = unit;
            iBeginFrameo = begin_frameo;
            attrType = triggerBuffElem.work_attr;
            Type = triggerBuffElem.trigger;
            iOvelyingCount = triggerBuffElem.overlying_count;
            this.time = triggerBuffElem.time;
            this.targetType = triggerBuffElem.target;
        }
        public override void start()
        {
            start_time = Time.time;
            PlayVisualEffect();
        }

        public override bool update(float delta)
        {
            // A time of -1 keeps the parent indefinitely; otherwise it ends after time seconds.
            if (this.time == -1)
                return false;
            if (Time.time - start_time > this.time)
                return true;
            return false;
        }

        /// <summary>
        /// check is called with attack as the attacker and target as the struck unit. For EDodge
        /// and EHurt this unit is the one being hit, so Enemy maps to attack; for ECrit and EAttack
        /// this unit attacks, so Self maps to attack. Any other combination leaves final_target
        /// null and returns.
        /// </summary>
        public override void check(ElemTriggerType type, DomeUnitCore attack, DomeUnitCore target, object[] parms)
        {
            if (this.Type != type)
                return;
            if (attack.IsDead)
                return;
            DomeUnitCore final_target = null;
            switch (this.Type)
            {
                case ElemTriggerType.EDodge:
                case ElemTriggerType.EHurt:
                    {
                        switch (this.targetType)
                        {
                            case BulletTarget.Enemy:
                                final_target = attack;
                                break;
                            case BulletTarget.Self:
                                final_target = target;
                                break;
                        }
                        break;
                    }
                case ElemTriggerType.ECrit:
                case ElemTriggerType.EAttack:
                    {
                        switch (this.targetType)
                        {
                            case BulletTarget.Self:
                                final_target = attack;
                                break;
                            case BulletTarget.Enemy:
                                final_target = target;
                                break;
                        }
                        break;
                    }
            }

            if (final_target == null)
                return;

            // Evaluated with the attacker as source and the chosen unit as target, without skill
            // or bullet.
            double value = FightManager.CalculatorValue(formula, attack, final_target, null, null, 0);
            if (ComponentUtils.IsZero(value))
                return;

            // Rounded up, so 0.2 becomes 1, while -0.7 becomes 0 and is dropped even though it
            // passed the zero test.
            int ceil_value = Mathf.CeilToInt((float)value);
            if (ceil_value == 0)
                return;

            // The child is a flat attribute buff on the chosen unit, stamped with the current
            // frame number and keyed at this id plus 100, so its stacks share one key.
            BuffElemImplement impl = new BuffElemImplement((TriggerBuffElem)elem, final_target, ceil_value, (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber);
            impl.iAffairRefid = iAffairRefid + 100;
            // Stacking works as in ContinuousHurtElemImplement: totals accumulate per unit up to
            // the cap, and only repeat stacks carry overlay_parms.
            if (hurts_list.ContainsKey(final_target))
            {
                if (hurts_overlying[final_target] >= iOvelyingCount)
                    return;
                hurts_list[final_target] += ceil_value;
                hurts_overlying[final_target] += 1;
                impl.overlay_parms = new object[] { hurts_list[final_target], hurts_overlying[final_target] };
                final_target.CombatPart.ElemModify(impl, true);
            }
            else
            {
                hurts_list.Add(final_target, ceil_value);
                hurts_overlying.Add(final_target, 1);
                final_target.CombatPart.ElemModify(impl, true);
            }
        }

        public override void finish()
        {
            hurts_list.Clear();
            hurts_overlying.Clear();
        }

        public override bool reset()
        {
            hurts_list.Clear();
            hurts_overlying.Clear();
            return false;
        }
    }

    /// <summary>
    /// 属性变化buff效果元素执行类
    /// </summary>
    public sealed class BuffElemImplement : ElemImplement
    {
        private float time;
        private float start_time;
        private uint iBeginFrameo;

        /// <summary>
        /// These defaults matter only for the trigger form, whose start and finish return before
        /// the formulas are read.
        /// </summary>
        private string formula = "1";
        private EnumAttrType work_attr = EnumAttrType.iCurrHp;
        private string formula1 = string.Empty;
        private EnumAttrType work_attr1 = EnumAttrType.iCurrHp;
        private string formula2 = string.Empty;
        private EnumAttrType work_attr2 = EnumAttrType.iCurrHp;

        private int iValue;
        private int overlay_time;
        private int _tex_id;

        /// <summary>
        /// Trigger form: one fixed value for a single attribute, with the stack count starting at
        /// 1.
        /// </summary>
        public BuffElemImplement(TriggerBuffElem buffElem, DomeUnitCore unit, int value, uint begin_frameo)
        {
            elem_data = buffElem;
            this.unit = unit;
            this.iBeginFrameo = begin_frameo;
            this.time = buffElem.time;
            this.iValue = value;
            this.overlay_time = 1;
            this._tex_id = buffElem._tex_id;
            this.work_attr = buffElem.work_attr;
        }

        /// <summary>
        /// Config form: up to three formula and attribute pairs; iValue is set to -1 and is not
        /// read by this form.
        /// </summary>
        public BuffElemImplement(BuffElem buffElem, DomeUnitCore unit, uint begin_frameo)
        {
            elem_data = buffElem;
            this.unit = unit;
            iBeginFrameo = begin_frameo;
            time = buffElem.time;
            formula = buffElem.formula;
            formula1 = buffElem.formula1;
            formula2 = buffElem.formula2;
            work_attr = buffElem.work_attr;
            work_attr1 = buffElem.work_attr1;
            work_attr2 = buffElem.work_attr2;
            _tex_id = buffElem._tex_id;
            iValue = -1;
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
                return _tex_id;
            }
        }
        public override int OverlayTime
        {
            get
            {
                return overlay_time; ;
            }
        }
        public override void start()
        {
            start_time = Time.time;
            PlayVisualEffect();

            // The trigger-built form adds one flat bonus, of either sign, under iAffairRefid.
            // The config form sets iValue to -1 and uses ref ids +1 to +3, one per formula.
            if (elem_data is TriggerBuffElem)
            {
                CombatPartComponent.AppendAttrBonus(unit.CombatPart, iAffairRefid, work_attr, iValue);
                return;
            }
            double value;
            int ceil_value = 0;
            // Each formula is skipped when empty or "-1" and evaluated with the unit as both
            // source and target. It is rounded up, so 12.3 gives 13, -2.5 gives -2, and -0.4 gives
            // 0, which adds nothing.
            if (formula != string.Empty && formula != "-1")
            {
                value = FightManager.CalculatorValue(formula, unit, unit, null, null, 0);
                if (!ComponentUtils.IsZero(value))
                {
                    ceil_value = Mathf.CeilToInt((float)value);
                    if (ceil_value != 0)
                    {
                        CombatPartComponent.AppendAttrBonus(unit.CombatPart, iAffairRefid + 1, work_attr, ceil_value);
                    }
                }
            }
            if (formula1 != string.Empty && formula1 != "-1")
            {
                value = FightManager.CalculatorValue(formula1, unit, unit, null, null, 0);
                if (!ComponentUtils.IsZero(value))
                {
                    ceil_value = Mathf.CeilToInt((float)value);
                    if (ceil_value != 0)
                    {
                        CombatPartComponent.AppendAttrBonus(unit.CombatPart, iAffairRefid + 2, work_attr1, ceil_value);
                    }
                }
            }
            if (formula2 != string.Empty && formula2 != "-1")
            {
                value = FightManager.CalculatorValue(formula2, unit, unit, null, null, 0);
                if (!ComponentUtils.IsZero(value))
                {
                    ceil_value = Mathf.CeilToInt((float)value);
                    if (ceil_value != 0)
                    {
                        CombatPartComponent.AppendAttrBonus(unit.CombatPart, iAffairRefid + 3, work_attr2, ceil_value);
                    }
                }
            }
        }

        /// <summary>
        /// A time of -1 keeps the buff until it is removed from outside; otherwise it ends after
        /// time seconds.
        /// </summary>
        public override bool update(float delta)
        {
            if (time == -1)
                return false;
            if (Time.time - start_time > time)
                return true;
            return false;
        }

        /// <summary>
        /// Removes the same keys start used. The test is the formula string, not whether a bonus
        /// was added, so a formula that came out as zero still gets a RemoveAttrBonus call.
        /// </summary>
        public override void finish()
        {
            if(elem_data is TriggerBuffElem)
            {
                CombatPartComponent.RemoveAttrBonus(unit.CombatPart, iAffairRefid, work_attr);
                return;
            }
            if (formula != string.Empty && formula != "-1")
            {
                CombatPartComponent.RemoveAttrBonus(unit.CombatPart, iAffairRefid + 1, work_attr);
            }
            if (formula1 != string.Empty && formula1 != "-1")
            {
                CombatPartComponent.RemoveAttrBonus(unit.CombatPart, iAffairRefid + 2, work_attr1);
            }
            if (formula2 != string.Empty && formula2 != "-1")
            {
                CombatPartComponent.RemoveAttrBonus(unit.CombatPart, iAffairRefid + 3, work_attr2);
            }
        }
        /// <summary>
        /// Only the trigger form stacks. AppendAttrBonus is called again under the same key with
        /// the total passed by the parent, so stacks of 5 and 5 pass 10.
        /// </summary>
        public override void overlay(object[] parms)
        {
            if (!(elem_data is TriggerBuffElem))
                return;
            iValue = (int)parms[0];
            overlay_time = (int)parms[1];
            CombatPartComponent.AppendAttrBonus(unit.CombatPart, iAffairRefid, work_attr, iValue);
        }
    }

    /// <summary>
    /// 降强度buff效果元素执行类
    /// </summary>
    public sealed class DebuffElemImplement : ElemImplement
    {
        private float time;
        private uint iBeginFrameo;
        private float start_time;

        /// <summary>
        /// Rates for up to three attributes; only values above zero are applied.
        /// </summary>
        private int rate_value;
        private int rate_value1;
        private int rate_value2;
        private EnumAttrType work_attr = EnumAttrType.iCurrHp;
        private EnumAttrType work_attr1 = EnumAttrType.iCurrHp;
        private EnumAttrType work_attr2 = EnumAttrType.iCurrHp;

        public DebuffElemImplement(DebuffElem deBuffElem, DomeUnitCore unit, uint begin_frameo)
        {
            elem_data = deBuffElem;
            this.unit = unit;
            iBeginFrameo = begin_frameo;
            time = deBuffElem.time;
            rate_value = deBuffElem.rate_value;
            rate_value1 = deBuffElem.rate_value1;
            rate_value2 = deBuffElem.rate_value2;
            work_attr = deBuffElem.work_attr;
            work_attr1 = deBuffElem.work_attr1;
            work_attr2 = deBuffElem.work_attr2;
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
                return ((DebuffElem)elem_data)._tex_id;
            }
        }
        public override void start()
        {
            start_time = Time.time;
            PlayVisualEffect();

            // Each rate is passed negated with the '*' operator under its own key, one to three
            // above iAffairRefid, so a rate of 200 goes in as -200.
            if (rate_value > 0)
            {
                CombatPartComponent.AppendAttrBonus(unit.CombatPart, iAffairRefid + 1, work_attr, -rate_value, '*');
            }
            if (rate_value1 > 0)
            {
                CombatPartComponent.AppendAttrBonus(unit.CombatPart, iAffairRefid + 2, work_attr1, -rate_value1, '*');
            }
            if (rate_value2 > 0)
            {
                CombatPartComponent.AppendAttrBonus(unit.CombatPart, iAffairRefid + 3, work_attr2, -rate_value2, '*');
            }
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
        /// Mirrors start: the same positive-rate tests decide which keys are removed.
        /// </summary>
        public override void finish()
        {

            if (rate_value > 0)
            {
                CombatPartComponent.RemoveAttrBonus(unit.CombatPart, iAffairRefid + 1, work_attr);
            }
            if (rate_value1 > 0)
            {
                CombatPartComponent.RemoveAttrBonus(unit.CombatPart, iAffairRefid + 2, work_attr1);
            }
            if (rate_value2 > 0)
            {
                CombatPartComponent.RemoveAttrBonus(unit.CombatPart, iAffairRefid + 3, work_attr2);
            }
        }
    }

    public sealed class SpeedElemImplement : ElemImplement
    {
        private float start_time;
        private float time;
        private List<float> speed_elems;
        /// <summary>
        /// Shared across all instances and keyed by iRealId, so every speed change on one unit
        /// multiplies together.
        /// </summary>
        private static Dictionary<int, List<float>> all_speed_elems = new Dictionary<int, List<float>>();
        /// <summary>
        /// Both constructors overwrite this default.
        /// </summary>
        private float rate_value = 0.2f;

        public SpeedElemImplement(SlowDownElem elem_data, DomeUnitCore unit)
        {
            this.elem_data = elem_data;
            this.time = elem_data.time;
            this.unit = unit;
            // The rate is in thousandths: a rate_value of 300 slows to a factor of 0.7.
            this.rate_value = 1 - (elem_data.rate_value / 1000f);
        }

        public SpeedElemImplement(SpeedUpElem elem_data, DomeUnitCore unit)
        {
            this.elem_data = elem_data;
            this.time = elem_data.time;
            this.unit = unit;
            // Same scale upward: a rate_value of 300 gives a factor of 1.3.
            this.rate_value = 1 + (elem_data.rate_value / 1000f);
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
                return ((SlowDownElem)elem_data)._tex_id;
            }
        }
        /// <summary>
        /// The unit's multiplier list is created on first use and this element's factor is appended
        /// before the product is recomputed.
        /// </summary>
        public override void start()
        {
            if (!all_speed_elems.ContainsKey(unit.iRealId))
            {
                speed_elems = new List<float>();
                all_speed_elems.Add(unit.iRealId, speed_elems);
            }
            else
            {
                speed_elems = all_speed_elems[unit.iRealId];
            }
            speed_elems.Add(rate_value);
            // With factors 0.7 and 1.3 the product is 0.91, so a base of 5000 gives 4550. The
            // result is truncated to int and never drops below 1000.
            float total_rate = 1f;
            for (int i = 0; i < speed_elems.Count; i++)
                total_rate *= speed_elems[i];
            if (unit.CombatPart)
                unit.CombatPart.fMoveSpeed = Mathf.Max((int)(unit.CombatPart.fBaseMoveSpeed * total_rate), 1000);
            if (unit.Position)
                unit.Position.SetMoveSpeed(unit.CombatPart.fMoveSpeed);

            start_time = Time.time;
            PlayVisualEffect();
        }

        /// <summary>
        /// Takes this factor back out and recomputes the speed from the remaining factors.
        /// </summary>
        public override void finish()
        {
            // List.Remove drops the first equal float, so equal factors from different elements
            // are interchangeable.
            speed_elems.Remove(rate_value);
            float total_rate = 1f;
            for (int i = 0; i < speed_elems.Count; i++)
                total_rate *= speed_elems[i];
            if (unit.CombatPart)
                unit.CombatPart.fMoveSpeed = Mathf.Max((int)(unit.CombatPart.fBaseMoveSpeed * total_rate), 1000);
            if (unit.Position)
                unit.Position.SetMoveSpeed(unit.CombatPart.fMoveSpeed);
            // Unlike the other overrides here, this one chains to the base and sets IsDone.
            base.finish();
        }

        /// <summary>
        /// Ends purely on elapsed time; there is no -1 case here.
        /// </summary>
        public override bool update(float delta)
        {
            if (Time.time - start_time > time)
                return true;
            return false;
        }
    }


    /// <summary>
    /// 眩晕效果
    /// </summary>
    public sealed class StunElemImplement : ElemImplement
    {
        private uint beginFrameo;
        private float start_time;
        private float time;
        private int respect_group;      //趋优级
        private int squeeze_group;      //抢占级
        public StunElemImplement(uint begin_frameo, DomeUnitCore unit, StunElem elem)
        {
            this.unit = unit;
            beginFrameo = begin_frameo;
            elem_data = elem;
            time = elem.time;
            respect_group = elem.respect_group;
            squeeze_group = elem.squeeze_group;
        }
        public override float Duration
        {
            get
            {
                return this.time;
            }
        }
        public override int TexId
        {
            get
            {
                return ((StunElem)elem_data)._tex_id;
            }
        }
        /// <summary>
        /// The stun itself is an affair attached to the unit and runs on frame numbers, while this
        /// element separately times out in update.
        /// </summary>
        public override void start()
        {
            StunAffair sAffair = new StunAffair();
            sAffair.iBeginFrameno = beginFrameo;
            // The frame span is time times 10 rounded up, so 1.25 seconds gives 13 frames after
            // the begin frame.
            sAffair.iExpectedFrameno = beginFrameo + (uint)Mathf.CeilToInt(time * 10);
            // The two groups are passed with the frame window; AttachAffair uses them to weigh
            // this stun against the unit's other affairs.
            unit.AttachAffair(sAffair, sAffair.iBeginFrameno, sAffair.iExpectedFrameno, respect_group, squeeze_group);
            start_time = Time.time;
            PlayVisualEffect();
        }

        /// <summary>
        /// Finishes by wall-clock time, independent of the affair's expected end frame.
        /// </summary>
        public override bool update(float delta)
        {
            if (Time.time - start_time > time)
                return true;
            return false;
        }
    }
}
