/*
 * Represents one attack phase of a skill as an action on a unit. Four constructors fill the same
 * fields from different sources: the actor alone, a SkillHelper, a FrameAttackSync or an
 * AttackData. Each calls InitMetainfo first, which subclasses override to set their own masks.
 * Start asks the unit to play the skill unless the attack is already marked as begun, and it
 * reports a skill-use condition when the actor is the local player. Squeeze cancels the attack's
 * queue, bullets and visuals and notifies the AI.
 */
namespace ComponentEngine
{
    using UnityEngine;

    public class CombatAction : ActionBase
    {
        public int attack_id;                       // 攻击阶段Id

        public int skill_id;                        // 使用的技能Id

        public byte iSkillType;                        // 技能Type（伽因）

        public Vector3 target_pos;                  // 指向目标位置

        public int action_baseid;                   // 施放技能动作Id 非Classics

        public Skill skill;                         // 技能数据引用 非Classics

        public bool has_target_pos;                 // 有没有指定目标位置

        /// <summary>
        ///  下面是AI和  炼化师  的改动   为后续附加继续  预留 接口
        /// </summary>
        public bool canMove;                         // 可以移动
        public bool canRot;                          // 可以旋转
        public Vector3 currForward;                  // 需要旋转的方向

        /// <summary>
        /// Only the SkillHelper constructor sets this; when it is true, Start skips PlaySkill.
        /// </summary>
        public bool hadStart;                        // 第一个攻击已经发起

        public float fSpeed;                         // 冲刺速度(伽因)

        /// <summary>
        /// Bare constructor: it sets only the masks, the actor and the facing, and hadStart stays
        /// false, so Start will call PlaySkill.
        /// </summary>
        public CombatAction(DomeUnitCore actor)
        {
            // Runs before actor is assigned, so an override must not read actor-dependent fields.
            InitMetainfo();

            this.actor = actor;
            // Captures the unit's facing at creation as the starting rotation direction.
            this.currForward = actor.Position.Forward;
        }
        public CombatAction(DomeUnitCore actor, SkillHelper skill_helper)
        {
            InitMetainfo();

            this.actor = actor;
            this.currForward = actor.Position.Forward;

            attack_id = skill_helper.attack_id;
            skill_id = skill_helper.skill_id;
            target_pos = skill_helper.target_pos;
            // The base id comes from the helper's current action pointer; this path leaves skill,
            // iSkillType, has_target_pos and fSpeed unset.
            action_baseid = skill_helper.current_action_pointer.action_index;
            hadStart = true;
        }

        public CombatAction(DomeUnitCore actor, FrameAttackSync phase)
        {
            InitMetainfo();

            this.actor = actor;
            this.currForward = actor.Position.Forward;

            // A null phase still yields an action, with zero attack and skill ids and only the
            // masks, actor and facing set.
            if (phase == null)
                return;

            attack_id = phase.iAttackNumber;
            skill_id = phase.iSkillId;
            iSkillType = phase.iSkillType;
            target_pos = phase.goalPos;
            action_baseid = phase.iActionBaseId;
            skill = phase.skillData;
            has_target_pos = phase.hadTargetPos;

            fSpeed = phase.fSpeed;
        }

        public CombatAction(DomeUnitCore actor, AttackData phase)
        {
            InitMetainfo();

            this.actor = actor;
            this.currForward = actor.Position.Forward;
            
            if (phase == null)
                return;

            // Copies the same fields as the FrameAttackSync constructor, so both sources produce
            // identical actions for matching data.
            attack_id = phase.iAttackNumber;
            skill_id = phase.iSkillId;
            iSkillType = phase.iSkillType;
            target_pos = phase.goalPos;
            action_baseid = phase.iActionBaseId;
            skill = phase.skillData;
            has_target_pos = phase.hadTargetPos;

            fSpeed = phase.fSpeed;
        }

        /// <summary>
        /// Combat respects the shock, stun, freeze and silence affairs and the combat, agile-combat
        /// and move actions; AgileCombatAction overrides this and drops move.
        /// </summary>
        protected virtual void InitMetainfo()
        {
            metainfo.base_type = ActionEnum.kActionCombat;
			metainfo.respect_affairs = AffairEnum.kAffairShock | AffairEnum.kAffairStun | AffairEnum.kAffairFreeze | AffairEnum.kAffairSilence;
            metainfo.respect_actions = ActionEnum.kActionCombat | ActionEnum.kActionAgileCombat | ActionEnum.kActionMove;
            metainfo.squeeze_actions = ActionEnum.kActionTravel;
        }

        /// <summary>
        /// after time-flow is pushed
        /// </summary>
        /// <param name="scene">Scene.</param>
        /// <param name="now">Now.</param>
        public override void Start(DomeSceneCore scene, uint now)
        {
            // Every constructor except the SkillHelper one leaves hadStart false, so an action
            // built from sync or phase data starts its skill here.
            if (!hadStart)
            {
                actor.Action.PlaySkill(this);
            }

            // Only the local player's actions trigger the condition check, which receives the
            // skill id as its single argument.
            if (actor.iRealId == scene.LocalPlayerId)
            {
                scene.CheckCondition(EConditionType.EUseSkill, new double[] { skill_id });
            }
            
        }

        /// <summary>
        /// after time-flow is popped, or next time-flow is pushing
        /// </summary>
        /// <param name="scene">Scene.</param>
        /// <param name="now">Now.</param>
        public override void Squeeze(DomeSceneCore scene, uint now, bool delayed)
        {
            // On interruption, queued attacks plus this attack's bullets and visuals are
            // cancelled, matched by attack_id, and the AI waiting for the attack goes on.
            if (this.actor.AttackQueue != null)
                this.actor.AttackQueue.Clear();
            // Both managers match on this actor and attack_id, so only this phase's emitters and
            // visuals are interrupted.
            BulletManager.Instance.InterruptEmiter(this.actor, attack_id);
            VisualManager.Instance.InterruptSkillVisual(this.actor, attack_id);
            if (this.actor.AI != null)
                this.actor.AI.FinisAttack(skill_id);
        }

        /// <summary>
        /// after last time-flow is popping or this time-flow is ending
        /// </summary>
        /// <param name="scene">Scene.</param>
        /// <param name="now">Now.</param>
        public override void Finish(DomeSceneCore scene, uint now, bool delayed)
        {
			
        }
    }
}
