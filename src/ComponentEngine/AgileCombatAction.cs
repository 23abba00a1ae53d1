/*
 * Combat action variant that reuses every CombatAction constructor and the Start and Squeeze
 * behaviour. Only the recorded metainfo changes: the base type becomes the agile-combat bit, and
 * move drops out of the respected actions.
 */
namespace ComponentEngine
{

    public class AgileCombatAction : CombatAction
    {
        public AgileCombatAction(DomeUnitCore actor, SkillHelper skill_helper)
            : base(actor, skill_helper)
        {

        }
        public AgileCombatAction(DomeUnitCore actor, FrameAttackSync phase)
            : base(actor, phase)
        {
        }

        public AgileCombatAction(DomeUnitCore actor, AttackData phase)
            : base(actor, phase)
        {
        }

        /// <summary>
        /// Each CombatAction constructor calls this first, so this override replaces the base masks
        /// before the actor and phase fields are copied.
        /// </summary>
        protected override void InitMetainfo()
        {
            metainfo.base_type = ActionEnum.kActionAgileCombat;
			metainfo.respect_affairs = AffairEnum.kAffairShock | AffairEnum.kAffairStun | AffairEnum.kAffairFreeze | AffairEnum.kAffairSilence;
            metainfo.respect_actions = ActionEnum.kActionCombat | ActionEnum.kActionAgileCombat;
            metainfo.squeeze_actions = ActionEnum.kActionTravel;
        }
    }
}
