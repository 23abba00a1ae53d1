using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 分身效果: for its time, num copies of the unit stand around it, on its side, and draw the
    /// enemies' aim and blows. A copy has attack_rate thousandths of the unit's attack; it takes
    /// hurt_rate thousandths of the damage a blow deals, which is the same as having 1000 /
    /// hurt_rate times the unit's HP. The copies go when the effect ends.
    /// </summary>
    public sealed class BunshinElemImplement : ElemImplement
    {
        /// <summary>
        /// How far from the unit its copies stand.
        /// </summary>
        private const float BUNSHIN_DISTANCE = 1.5f;

        private uint iBeginFrameo;
        private float start_time;
        /// <summary>
        /// Seconds the copies last; -1 means update never ends the effect.
        /// </summary>
        private float time;
        private int num;
        private int attack_rate;
        private int hurt_rate;
        /// <summary>
        /// Copies made by start; finish removes them.
        /// </summary>
        private List<DomeUnitCore> bunshins = new List<DomeUnitCore>();

        /// <summary>
        /// The elem's numbers are read once here; TexId alone goes back to elem_data each time.
        /// </summary>
        public BunshinElemImplement(BunshinElem bunshinElem, DomeUnitCore unit, uint begin_frameo)
        {
            elem_data = bunshinElem;
            this.unit = unit;
            iBeginFrameo = begin_frameo;
            time = bunshinElem.time;
            num = bunshinElem.num;
            attack_rate = bunshinElem.attack_rate;
            hurt_rate = bunshinElem.hurt_rate;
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
                return ((BunshinElem)elem_data)._tex_id;
            }
        }

        /// <summary>
        /// The copies stand evenly on a circle round the unit, the first to its right.
        /// </summary>
        public override void start()
        {
            // The moment update measures the effect's time against.
            start_time = Time.time;
            DomeSceneCore scene = DomeSceneCore.Instance;
            for (int i = 0; i < num; ++i)
            {
                GameObject model = Object.Instantiate(unit.BaseGameObject);
                // The unit's own checkers (its AI's alert and chase areas) are not the copy's.
                foreach (DisChecker checker in model.GetComponentsInChildren<DisChecker>())
                {
                    Object.Destroy(checker.gameObject);
                }
                model.name = string.Format("{0}_{1}", unit.BaseGameObject.name, i);
                // Angle of copy i in the unit's frame: with num 3 it is 90, 210 and 330 degrees,
                // and 90 turns forward to the unit's right.
                float angle = 90f + 360f * i / num;
                model.transform.position = unit.Transform.position + unit.Transform.rotation * (Quaternion.Euler(0, angle, 0) * Vector3.forward * BUNSHIN_DISTANCE);
                model.transform.rotation = unit.Transform.rotation;

                int realId;
                do
                {
                    // Raises the scene's id counter until HadExistRealId rejects the id, so each
                    // copy takes an id the scene does not report as in use.
                    realId = (int)(++scene.uUnitRefidIncr);
                } while (scene.HadExistRealId(realId));
                // A copy of a player becomes a virtual player; other unit types stay as they are.
                EUnitType type = unit.uType == EUnitType.EPlayer ? EUnitType.EVirtualPlayer : unit.uType;
                DomeUnitCore bunshin = DomeUnitBuilder.BuildUnit(realId, unit.iBaseId, type, unit.bCamp, model);
                // The copy shares the unit's camp and team id, which BulletManager.IsTarget reads
                // as one side.
                bunshin.iMasterRefId = unit.iRealId;
                bunshin.iTeamId = unit.iTeamId;
                bunshin.iSmallType = unit.iSmallType;
                bunshin.strName = unit.strName;
                bunshin.strWeaponFlag = unit.strWeaponFlag;
                bunshin.fBodyScale = unit.fBodyScale;
                bunshin.myNameColor = unit.myNameColor;
                // Stats are written before InitComponent and AddUnit run, so the copy enters the
                // scene with its scaled HP and attack.
                CopyCombatPart(unit.CombatPart, bunshin.AddComponent<CombatPartComponent>());
                bunshin.InitComponent();
                scene.AddUnit(bunshin);
                // The check keeps a copy from being listed twice in Actors, the list bullets test
                // their collision against.
                if (!FightManager.Instance.Actors.Contains(bunshin))
                    FightManager.Instance.Actors.AddLast(bunshin);
                bunshins.Add(bunshin);
            }
            PlayVisualEffect();
        }

        public override bool update(float delta)
        {
            // Otherwise true once more than time seconds have passed since start: with time 10 and
            // a start at 3, the first update after 13 ends it.
            if (time == -1)
                return false;
            if (Time.time - start_time > time)
                return true;
            return false;
        }

        public override void finish()
        {
            for (int i = 0; i < bunshins.Count; ++i)
            {
                // Each copy leaves Actors first and is then removed from the scene at once by its
                // real id.
                FightManager.Instance.Actors.Remove(bunshins[i]);
                DomeSceneCore.Instance.RemoveUnitImmediate(bunshins[i].iRealId);
            }
            bunshins.Clear();
        }

        void CopyCombatPart(CombatPartComponent source, CombatPartComponent part)
        {
            // A hurt_rate below 1 counts as 1, which keeps the division defined and gives the copy
            // 1000 times the unit's max HP.
            int hurt = Mathf.Max(1, hurt_rate);
            // Max HP 8000 with hurt_rate 500 gives 8000 * 1000 / 500 = 16000. The long product
            // keeps large HP from overflowing int, and the copy starts at full HP.
            part.iBaseHp = (int)((long)source.iMaxHp * 1000 / hurt);
            part.iMaxHp = part.iBaseHp;
            part.iCurrHp = part.iBaseHp;
            part.iBaseEnergy = source.iMaxEnergy;
            part.iMaxEnergy = source.iMaxEnergy;
            // Current energy follows the unit's current energy, not its max.
            part.iCurrEnergy = source.iCurrEnergy;
            // An attack_rate of 1500 turns a min attack of 200 into 300; an attack_rate of 0 gives
            // 0.
            part.iBaseMinAttack = (int)((long)source.iMinAttack * attack_rate / 1000);
            part.iMinAttack = part.iBaseMinAttack;
            part.iBaseMaxAttack = (int)((long)source.iMaxAttack * attack_rate / 1000);
            part.iMaxAttack = part.iBaseMaxAttack;
            part.iBaseDefense = source.iDefense;
            part.iDefense = source.iDefense;
            part.iCurrArmor = source.iCurrArmor;
            part.iBaseCrit = source.iCrit;
            part.iCrit = source.iCrit;
            part.iBaseDodge = source.iDodge;
            part.iDodge = source.iDodge;
            part.fBaseCritHurtRate = source.fCritHurtRate;
            part.fCritHurtRate = source.fCritHurtRate;
            part.fBaseMoveSpeed = source.fMoveSpeed;
            part.fMoveSpeed = source.fMoveSpeed;
            part.fBaseAttackInterval = source.fAttackInterval;
            part.fAttackInterval = source.fAttackInterval;
            part.fChaseRange = source.fChaseRange;
        }
    }
}
