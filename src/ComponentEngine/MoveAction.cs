/*
 * Moves a unit step by step from synced move data. Start hands the action to the position
 * component and registers the unit with the scene's move manager. Finish ends the move toward the
 * goal with the flag set to true. The action respects the shock, stun, freeze and enchain affairs
 * and the move and combat actions.
 */
using UnityEngine;
using ComponentEngine;

namespace ComponentEngine
{
    public class MoveAction : ActionBase
    {
        public EMoveType iType;

        public Vector3 goalPos;

        public Vector3 dir;

        public float fSpeed;

        public MoveAction(DomeUnitCore actor, FrameMoveSync data)
        {
            metainfo.base_type = ActionEnum.kActionMove;
			metainfo.respect_affairs = AffairEnum.kAffairShock | AffairEnum.kAffairStun | AffairEnum.kAffairFreeze | AffairEnum.kAffairEnchain;
            metainfo.respect_actions = ActionEnum.kActionMove | ActionEnum.kActionCombat;
            metainfo.squeeze_actions = ActionEnum.kActionTravel;

            this.actor = actor;

            // Null data leaves type, goal, direction and speed at their defaults.
            if (data == null)
                return;

            iType = data.iType;
            goalPos = data.goalPos;
            dir = data.dir;
            fSpeed = data.fSpeed;
        }

        public override void Start(DomeSceneCore scene, uint now)
        {
            actor.Position.HandleMove(this);
            scene.moveManager.AddUnit(actor, this);
        }

        public override void Finish(DomeSceneCore scene, uint now, bool delayed)
        {
            actor.Position.FinishMoveToGoal(true);
        }
    }
}
