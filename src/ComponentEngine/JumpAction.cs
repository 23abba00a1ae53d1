/*
 * Instant relocation: Start places the actor at the synced goal position and facing, then finishes
 * the action right away. The action records the move base type and respects no affairs or actions.
 */
using UnityEngine;
using ComponentEngine;

namespace ComponentEngine
{
    public class JumpAction : ActionBase
    {
        public Vector3 goalPos;

        public Vector3 dir;

        public JumpAction(DomeUnitCore actor, FrameMoveSync data)
        {
            metainfo.base_type = ActionEnum.kActionMove;
			metainfo.respect_affairs = 0;
            metainfo.respect_actions = 0;
            metainfo.squeeze_actions = ActionEnum.kActionTravel;

            this.actor = actor;

			this.actor = actor;
			goalPos = data.goalPos;
			dir = data.dir;
        }

        public override void Start(DomeSceneCore scene, uint now)
        {
			actor.Position.CurrPosition = goalPos;
            actor.Position.Forward = dir;
            // Finishing inside Start means the action ends in the same call in which it begins.
            actor.FinishAction(this);
        }
    }
}
