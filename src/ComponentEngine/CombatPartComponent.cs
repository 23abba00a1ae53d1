using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 战斗属性组件: a unit's fighting numbers (iBase* as spawned, the plain fields as they stand now),
    /// the damage maths of a hit, the effect elements (buffs, debuffs, shields...) it carries and
    /// the attribute-change events. Rates and f* values are in thousandths.
    /// </summary>
    public sealed class CombatPartComponent : DomeComponent, DomeSceneUpdateEvent
    {
        /// <summary>
        /// A critical hit deals this many thousandths of the damage, plus fCritHurtRate.
        /// </summary>
        private const int CRIT_BASE_RATE = 2000;
        /// <summary>
        /// Out of battle, HP and energy come back once a second.
        /// </summary>
        private const float RECOVERY_INTERVAL = 1f;

        public int iBaseHp;
        public int iBaseEnergy;
        public int fBaseRecoveryHp;
        public int fBaseRecoveryEnergy;
        public int iBaseMaxAttack;
        public int iBaseMinAttack;
        public int iBaseDefense;
        public int fBaseAttackInterval;
        public int fBaseMoveSpeed;
        public int iBasePenetrate;
        public int iBaseDodge;
        public int iBaseCrit;
        public int fBaseCritHurtRate;
        public int iBaseMagic;
        public int iBaseMitigationRating;
        public int iBaseMetallicityAttack;
        public int iBaseFireAttack;
        public int iBaseAirresAttack;
        public int iBaseWoodAttack;
        public int iBaseSoilAttack;
        public int iBaseMetallicityDefense;
        public int iBaseFireDefense;
        public int iBaseAirresDefense;
        public int iBaseWoodDefense;
        public int iBaseSoilDefense;
        public int fBaseWeaknessHurtRate;

        public int iCurrHp;
        public int iMaxHp;
        public int iCurrEnergy;
        public int iMaxEnergy;
        public int iCurrArmor;                  //当前护甲, 0 = 破甲
        public int fRecoveryHp;                 //生命恢复
        public int fRecoveryEnergy;             //能量恢复
        public int iMaxAttack;
        public int iMinAttack;
        public int iDefense;
        public int fAttackInterval;
        public int fMoveSpeed;                  //移动速度, 1000 = 1 unit a second
        public int iPenetrate;
        public int iDodge;                      //闪避(千分比)
        public int iCrit;                       //暴击(千分比)
        public int fCritHurtRate;
        public int iMagic;
        public int iMitigationRating;
        public int iMetallicityAttack;          //金
        public int iFireAttack;                 //火
        public int iAirresAttack;               //水
        public int iWoodAttack;                 //木
        public int iSoilAttack;                 //土
        public int iMetallicityDefense;
        public int iFireDefense;
        public int iAirresDefense;
        public int iWoodDefense;
        public int iSoilDefense;
        public int iWeakness;                   //弱点元素, 1..5 in the order above, 0 = none
        public int fWeaknessHurtRate;           //弱点伤害

        public float fChaseRange;               //追击半径

        public UnitCombatAttrChangeDelegate CombatAttrChangeDelegate;
        public ElemModifyDelegate onElemModify;

        private static int elemRefidIncr = 0;

        private List<ElemImplement> elems = new List<ElemImplement>();
        /// <summary>
        /// What each AppendAttrBonus added, keyed by ref id and attribute, so RemoveAttrBonus takes
        /// off exactly that.
        /// </summary>
        private Dictionary<long, int> bonuses = new Dictionary<long, int>();
        private bool isInBattle;
        private float fRecoveryTime;

        DomeUnitCore unit { get { return (DomeUnitCore)Entity; } }

        public override void Activated()
        {
            DomeComponentMeta.RegistryObject(this);
        }

        public override void Deactivated()
        {
            DomeComponentMeta.UnRegistryObject(this);
        }

        /// <summary>
        /// The alert radius the game gave the unit (DomeUnitCore.fAlbertRange).
        /// </summary>
        public float fAlertRange
        {
            get { return unit.fAlbertRange; }
        }

        public bool IsBrokenArmor
        {
            get { return iCurrArmor <= 0; }
        }

        public float CurrHpRatio
        {
            get { return iMaxHp > 0 ? (float)iCurrHp / (float)iMaxHp : 0f; }
        }

        #region 属性
        /// <summary>
        /// Sets an attribute. HP, energy and armour stay within 0 and their maximum; a unit whose
        /// HP reaches 0 dies (crit: by a critical hit).
        /// </summary>
        public void SetAttribute(EnumAttrType type, int value)
        {
            SetAttribute(type, value, false);
        }

        void SetAttribute(EnumAttrType type, int value, bool crit)
        {
            switch (type)
            {
                case EnumAttrType.iCurrHp:
                    iCurrHp = Mathf.Clamp(value, 0, iMaxHp);
                    break;
                case EnumAttrType.iCurEnergy:
                    iCurrEnergy = Mathf.Clamp(value, 0, iMaxEnergy);
                    break;
                case EnumAttrType.iCurrArmor:
                    iCurrArmor = Mathf.Max(0, value);
                    break;
                case EnumAttrType.iMaxHp:
                    iMaxHp = value;
                    iCurrHp = Mathf.Min(iCurrHp, iMaxHp);
                    break;
                case EnumAttrType.iMaxEnergy:
                    iMaxEnergy = value;
                    iCurrEnergy = Mathf.Min(iCurrEnergy, iMaxEnergy);
                    break;
                case EnumAttrType.iAttack:
                    iMaxAttack += value - iMinAttack;
                    iMinAttack = value;
                    break;
                case EnumAttrType.iMinAttack: iMinAttack = value; break;
                case EnumAttrType.iMaxAttack: iMaxAttack = value; break;
                case EnumAttrType.iDefense: iDefense = value; break;
                case EnumAttrType.iPenetrate: iPenetrate = value; break;
                case EnumAttrType.iDodge: iDodge = value; break;
                case EnumAttrType.iCrit: iCrit = value; break;
                case EnumAttrType.fCritHurtRate: fCritHurtRate = value; break;
                case EnumAttrType.iMagic: iMagic = value; break;
                case EnumAttrType.iMitigationRating: iMitigationRating = value; break;
                case EnumAttrType.fRecoveryHp: fRecoveryHp = value; break;
                case EnumAttrType.fRecEnergy: fRecoveryEnergy = value; break;
                case EnumAttrType.fMoveSpeed:
                    fMoveSpeed = value;
                    if (unit.Position)
                        unit.Position.SetMoveSpeed(fMoveSpeed);
                    break;
                case EnumAttrType.fAttackInterval: fAttackInterval = value; break;
                case EnumAttrType.iMetallicityAttack: iMetallicityAttack = value; break;
                case EnumAttrType.iFireAttack: iFireAttack = value; break;
                case EnumAttrType.iAirresAttack: iAirresAttack = value; break;
                case EnumAttrType.iWoodAttack: iWoodAttack = value; break;
                case EnumAttrType.iSoilAttack: iSoilAttack = value; break;
                case EnumAttrType.iMetallicityDefense: iMetallicityDefense = value; break;
                case EnumAttrType.iFireDefense: iFireDefense = value; break;
                case EnumAttrType.iAirresDefense: iAirresDefense = value; break;
                case EnumAttrType.iWoodDefense: iWoodDefense = value; break;
                case EnumAttrType.iSoilDefense: iSoilDefense = value; break;
                case EnumAttrType.iWeakness: iWeakness = value; break;
                default:
                    return;
            }

            if (CombatAttrChangeDelegate != null)
            {
                switch (type)
                {
                    case EnumAttrType.iCurrHp:
                    case EnumAttrType.iMaxHp:
                        CombatAttrChangeDelegate(unit, type, iCurrHp, iMaxHp);
                        break;
                    case EnumAttrType.iCurEnergy:
                    case EnumAttrType.iMaxEnergy:
                        CombatAttrChangeDelegate(unit, type, iCurrEnergy, iMaxEnergy);
                        break;
                    default:
                        CombatAttrChangeDelegate(unit, type, GetAttribute(type), GetAttribute(type));
                        break;
                }
            }

            if (type == EnumAttrType.iCurrHp && iCurrHp <= 0 && !unit.IsDead && DomeSceneCore.Instance != null)
            {
                FrameDeathSync death = new FrameDeathSync(unit.iRealId, (uint)DomeSceneCore.Instance.iCurrSelfFrameNumber);
                death.iBigType = 1;
                death.iSmallType = (byte)(crit ? 1 : 0);
                unit.DoAction(death, DomeSceneCore.Instance);
            }
        }

        /// <summary>
        /// Adds delta to an attribute (see SetAttribute). Losing HP puts the unit in battle.
        /// </summary>
        public void ChangeAttribute(EnumAttrType type, int delta, bool crit = false)
        {
            if (type == EnumAttrType.iCurrHp && delta < 0)
                isInBattle = true;
            SetAttribute(type, GetAttribute(type) + delta, crit);
        }

        int GetAttribute(EnumAttrType type)
        {
            switch (type)
            {
                case EnumAttrType.iCurrHp: return iCurrHp;
                case EnumAttrType.iCurEnergy: return iCurrEnergy;
                case EnumAttrType.iCurrArmor: return iCurrArmor;
                case EnumAttrType.iMaxHp: return iMaxHp;
                case EnumAttrType.iMaxEnergy: return iMaxEnergy;
                case EnumAttrType.iAttack:
                case EnumAttrType.iMinAttack: return iMinAttack;
                case EnumAttrType.iMaxAttack: return iMaxAttack;
                case EnumAttrType.iDefense: return iDefense;
                case EnumAttrType.iPenetrate: return iPenetrate;
                case EnumAttrType.iDodge: return iDodge;
                case EnumAttrType.iCrit: return iCrit;
                case EnumAttrType.fCritHurtRate: return fCritHurtRate;
                case EnumAttrType.iMagic: return iMagic;
                case EnumAttrType.iMitigationRating: return iMitigationRating;
                case EnumAttrType.fRecoveryHp: return fRecoveryHp;
                case EnumAttrType.fRecEnergy: return fRecoveryEnergy;
                case EnumAttrType.fMoveSpeed: return fMoveSpeed;
                case EnumAttrType.fAttackInterval: return fAttackInterval;
                case EnumAttrType.iMetallicityAttack: return iMetallicityAttack;
                case EnumAttrType.iFireAttack: return iFireAttack;
                case EnumAttrType.iAirresAttack: return iAirresAttack;
                case EnumAttrType.iWoodAttack: return iWoodAttack;
                case EnumAttrType.iSoilAttack: return iSoilAttack;
                case EnumAttrType.iMetallicityDefense: return iMetallicityDefense;
                case EnumAttrType.iFireDefense: return iFireDefense;
                case EnumAttrType.iAirresDefense: return iAirresDefense;
                case EnumAttrType.iWoodDefense: return iWoodDefense;
                case EnumAttrType.iSoilDefense: return iSoilDefense;
                case EnumAttrType.iWeakness: return iWeakness;
            }
            return 0;
        }

        /// <summary>
        /// The spawned value a rate bonus is taken of; the current value where there is none.
        /// </summary>
        int GetBaseAttribute(EnumAttrType type)
        {
            switch (type)
            {
                case EnumAttrType.iMaxHp: return iBaseHp;
                case EnumAttrType.iMaxEnergy: return iBaseEnergy;
                case EnumAttrType.iAttack:
                case EnumAttrType.iMinAttack: return iBaseMinAttack;
                case EnumAttrType.iMaxAttack: return iBaseMaxAttack;
                case EnumAttrType.iDefense: return iBaseDefense;
                case EnumAttrType.iPenetrate: return iBasePenetrate;
                case EnumAttrType.iDodge: return iBaseDodge;
                case EnumAttrType.iCrit: return iBaseCrit;
                case EnumAttrType.fCritHurtRate: return fBaseCritHurtRate;
                case EnumAttrType.iMagic: return iBaseMagic;
                case EnumAttrType.iMitigationRating: return iBaseMitigationRating;
                case EnumAttrType.fRecoveryHp: return fBaseRecoveryHp;
                case EnumAttrType.fRecEnergy: return fBaseRecoveryEnergy;
                case EnumAttrType.fMoveSpeed: return fBaseMoveSpeed;
                case EnumAttrType.fAttackInterval: return fBaseAttackInterval;
                case EnumAttrType.iMetallicityAttack: return iBaseMetallicityAttack;
                case EnumAttrType.iFireAttack: return iBaseFireAttack;
                case EnumAttrType.iAirresAttack: return iBaseAirresAttack;
                case EnumAttrType.iWoodAttack: return iBaseWoodAttack;
                case EnumAttrType.iSoilAttack: return iBaseSoilAttack;
                case EnumAttrType.iMetallicityDefense: return iBaseMetallicityDefense;
                case EnumAttrType.iFireDefense: return iBaseFireDefense;
                case EnumAttrType.iAirresDefense: return iBaseAirresDefense;
                case EnumAttrType.iWoodDefense: return iBaseWoodDefense;
                case EnumAttrType.iSoilDefense: return iBaseSoilDefense;
            }
            return GetAttribute(type);
        }

        /// <summary>
        /// Puts a bonus of v on attr under refid: v itself, or with op '*' v thousandths of the base
        /// value (-200 takes a fifth off). A bonus already under refid and attr is replaced. HP,
        /// energy and armour are simply changed by v, for good.
        /// </summary>
        public static void AppendAttrBonus(CombatPartComponent combat, int refid, EnumAttrType attr, int v, char op = '+')
        {
            if (combat == null)
                return;
            if (attr == EnumAttrType.iCurrHp || attr == EnumAttrType.iCurEnergy || attr == EnumAttrType.iCurrArmor)
            {
                combat.ChangeAttribute(attr, v, false);
                return;
            }
            RemoveAttrBonus(combat, refid, attr);
            int delta = op == '*' ? combat.GetBaseAttribute(attr) * v / 1000 : v;
            combat.bonuses.Add(BonusKey(refid, attr), delta);
            combat.ChangeAttribute(attr, delta, false);
        }

        public static void RemoveAttrBonus(CombatPartComponent combat, int refid, EnumAttrType attr)
        {
            if (combat == null)
                return;
            long key = BonusKey(refid, attr);
            int delta;
            if (combat.bonuses.TryGetValue(key, out delta))
            {
                combat.bonuses.Remove(key);
                combat.ChangeAttribute(attr, -delta, false);
            }
        }

        /// <summary>
        /// The attributes were set again from the unit's data (a level-up): the bonuses held go
        /// back on, so each still comes off as it went on.
        /// </summary>
        public void RestoreAttrBonus()
        {
            foreach (KeyValuePair<long, int> bonus in bonuses)
                ChangeAttribute((EnumAttrType)(bonus.Key & 0xff), bonus.Value, false);
        }

        static long BonusKey(int refid, EnumAttrType attr)
        {
            return ((long)refid << 8) | (long)attr;
        }
        #endregion

        #region 伤害计算
        /// <summary>
        /// This unit attacks target: target dodges (value 0) with iDodge thousandths, otherwise the
        /// hit is critical with the game's crit rate (CalcCritRate, else iCrit thousandths), which
        /// sets multiple to CRIT_BASE_RATE + fCritHurtRate and scales value by it. multiple stays
        /// 1000 for a normal hit.
        /// </summary>
        public void CalcBaseDamage(ref float multiple, ref int value, CombatPartComponent target, int skill_type)
        {
            multiple = 1000f;
            if (Random.Range(0, 1000) < target.iDodge)
            {
                value = 0;
                target.CheckPassivityElem(ElemTriggerType.EDodge, unit, target.unit, new object[] { 0, skill_type });
                return;
            }
            int crit_rate = FightManager.Instance.CalcCritRate != null ? FightManager.Instance.CalcCritRate(this, target) : iCrit;
            if (Random.Range(0, 1000) < crit_rate)
            {
                multiple = CRIT_BASE_RATE + fCritHurtRate;
                value = (int)(value * multiple / 1000f);
            }
        }

        /// <summary>
        /// What is left of damage, dealt by attacker to this unit, after the game's formula
        /// (CalcFinalDamage); the damage as it is when the game has set none.
        /// </summary>
        public int CalcFinalDamage(CombatPartComponent attacker, int damage, int skill_type)
        {
            if (FightManager.Instance.CalcFinalDamage == null)
                return damage;
            return FightManager.Instance.CalcFinalDamage(attacker, this, damage, skill_type);
        }

        /// <summary>
        /// Runs a hit through the shields this unit has up.
        /// </summary>
        public void CalcShieldDamage(ref int value, DomeUnitCore attacker)
        {
            ShieldElemImplement.CalcShieldDamage(unit, ref value, attacker);
        }

        /// <summary>
        /// The element damage of attacker's hit on this unit: for each of the five elements, the
        /// attack above this unit's defence; the element this unit is weak to counts
        /// fWeaknessHurtRate thousandths of that.
        /// </summary>
        public int CalcExtraAbilityDamage(CombatPartComponent attacker)
        {
            int[] attack = { attacker.iMetallicityAttack, attacker.iFireAttack, attacker.iAirresAttack, attacker.iWoodAttack, attacker.iSoilAttack };
            int[] defense = { iMetallicityDefense, iFireDefense, iAirresDefense, iWoodDefense, iSoilDefense };
            int total = 0;
            for (int i = 0; i < attack.Length; i++)
            {
                int value = Mathf.Max(0, attack[i] - defense[i]);
                if (iWeakness == i + 1)
                    value = value * fWeaknessHurtRate / 1000;
                total += value;
            }
            return total;
        }
        #endregion

        #region 效果元素
        /// <summary>
        /// Puts an effect on (add) or takes it off. A new effect gets the ref id of the same effect
        /// (the same elem) already up, else one of its own. One with overlay_parms stacks onto the
        /// effect already up under its ref id; any other effect under an id already up replaces
        /// it. An effect that is over as soon as it starts (a plain hit or cure) is not kept.
        /// </summary>
        public void ElemModify(ElemImplement impl, bool add)
        {
            if (!impl)
                return;
            if (!add)
            {
                if (elems.Remove(impl))
                {
                    impl.finish();
                    if (onElemModify != null)
                        onElemModify(impl, false);
                }
                return;
            }
            if (impl.iAffairRefid == 0)
            {
                ElemImplement up = elems.Find(delegate(ElemImplement e) { return e.elem == impl.elem && e.GetType() == impl.GetType(); });
                impl.iAffairRefid = up ? up.iAffairRefid : (elemRefidIncr += 1000);
            }
            ElemImplement same = elems.Find(delegate(ElemImplement e) { return e.iAffairRefid == impl.iAffairRefid; });
            if (same)
            {
                if (impl.overlay_parms != null)
                {
                    same.overlay(impl.overlay_parms);
                    if (onElemModify != null)
                        onElemModify(same, true);
                    return;
                }
                ElemModify(same, false);
            }
            impl.start();
            if (impl.update(0f))
            {
                impl.finish();
                return;
            }
            elems.Add(impl);
            if (onElemModify != null)
                onElemModify(impl, true);
        }

        /// <summary>
        /// Tells every effect on this unit that type happened (atk hit tgt).
        /// </summary>
        public void CheckPassivityElem(ElemTriggerType type, DomeUnitCore atk, DomeUnitCore tgt, object[] parms)
        {
            ElemImplement[] current = elems.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                current[i].check(type, atk, tgt, parms);
            }
        }

        /// <summary>
        /// The fight is over for this unit: its effects end and it starts to recover.
        /// </summary>
        public void ExitBattle()
        {
            isInBattle = false;
            ElemImplement[] current = elems.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                ElemModify(current[i], false);
            }
            fRecoveryTime = Time.time;
        }
        #endregion

        /// <summary>
        /// Runs the effects and ends those that are over; out of battle, HP and energy recover by
        /// the game's CalcRecovery once a second.
        /// </summary>
        public void Updated(DomeSceneCore scene)
        {
            ElemImplement[] current = elems.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                if (current[i].update(Time.deltaTime))
                    ElemModify(current[i], false);
            }

            if (isInBattle || unit.IsDead || FightManager.Instance.CalcRecovery == null)
                return;
            if (Time.time - fRecoveryTime < RECOVERY_INTERVAL)
                return;
            fRecoveryTime = Time.time;
            if (iCurrHp < iMaxHp)
                ChangeAttribute(EnumAttrType.iCurrHp, FightManager.Instance.CalcRecovery(this, EnumAttrType.iCurrHp), false);
            if (iCurrEnergy < iMaxEnergy)
                ChangeAttribute(EnumAttrType.iCurEnergy, FightManager.Instance.CalcRecovery(this, EnumAttrType.iCurEnergy), false);
        }
    }
}
