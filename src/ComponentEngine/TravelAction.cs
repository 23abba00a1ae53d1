/*
 * Travel action that moves a unit toward a goal position. It is built from the actor alone or from
 * synced travel data. CheckTravelTime asks the position component for a waypoint path and an
 * estimated time and turns that into an expected end frame. Start hands the action to the position
 * component and registers the actor with the scene's move manager. Finish closes the move at the
 * current frame and reports the outcome to the AI; Squeeze removes the actor from the manager,
 * interrupts the travel and reports failure.
 */
using UnityEngine;
using ComponentEngine;

namespace ComponentEngine
{
    public class TravelAction : ActionBase
    {
        public Vector3 goalPos;				// end position:

        public float fSpeed;					// static speed:

        public bool isLocalPlayer;

        public Vector3 faceDir;

        public bool needToFace;

        public bool isAiControl;

        public bool refresh_time;			

        /// <summary>
        /// 出发位置到目的 路点
        /// </summary>
        public Vector3[] point_list;

        public TravelAction(DomeUnitCore actor)
        {
            SetMetainfo();
            this.actor = actor;
        }

        private void SetMetainfo()
        {
			metainfo.base_type = ActionEnum.kActionTravel;
			metainfo.respect_affairs = AffairEnum.kAffairShock | AffairEnum.kAffairStun | AffairEnum.kAffairFreeze | AffairEnum.kAffairSilence;
            // Travel respects combat standby in addition to the move, combat and agile-combat
            // actions.
            metainfo.respect_actions = ActionEnum.kActionMove | ActionEnum.kActionCombat | ActionEnum.kActionCombatStandby | ActionEnum.kActionAgileCombat;
            metainfo.squeeze_actions = ActionEnum.kActionTravel;
        }

        public  float fAnimationSpeed = 1.0f;
        public byte actionFlag = (byte)ACTION_FLAG.BASIC; //1)跑步 .... 2)屁跑(冲刺) ...... 3)烂鞋(攻击后移动)

        public TravelAction(DomeUnitCore actor, FrameTravelSync data)
        {
            SetMetainfo();
            this.actor = actor;
            goalPos = data.goalPos;
            fSpeed = data.fSpeed;
            fAnimationSpeed = data.fAnimationSpeed;
            actionFlag = data.actionFlag;

            needToFace = data.needToFace;
            faceDir = data.faceDir;

            isLocalPlayer = data.isLocalPlayer;
            isAiControl = data.isAiControl;
            // The begin frame comes from the sync data; CheckTravelTime needs it to compute the
            // expected frame.
            iBeginFrameno = data.iBeginFrameo;
        }

        public void CheckTravelTime()
        {
            // Without an actor or position component, the expected frame is left unchanged.
            if (actor != null && actor.Position != null)
            {
                // point_list is passed by ref, so the position component can fill in the
                // waypoints.
                float fCheckTime = actor.Position.CheckWaypointToGoal(fSpeed, goalPos, ref point_list);
                // The check time is multiplied by 10 and rounded up; for example, 1.23 at begin
                // frame 50 gives ceil(12.3)=13 and an expected frame of 63.
                iExpectedFrameno = (uint)(iBeginFrameno + Mathf.CeilToInt(fCheckTime * 10f));
                // A check time of zero gives an end equal to the begin frame, so the end is moved
                // one frame later to keep the action at least one frame long.
                if (iExpectedFrameno == iBeginFrameno)
                    iExpectedFrameno = iBeginFrameno + 1;
            }
        }

        public int FromTarget(DomeUnitCore unit, Vector3 pos, float speed = 0)
        {
			return 1;
        }

        public override void Start(DomeSceneCore scene, uint now)
        {
            actor.Position.HandleMove(this);
            scene.moveManager.AddUnit(actor, this);
        }

        public override void Finish(DomeSceneCore scene, uint now, bool delayed)
        {
            // Both frame numbers are set to the frame where the move really ends, even when it
            // differs from the estimate.
            iExpectedFrameno = now;
            iEndFrameno = now;
            // The result of FinishMoveToGoal(false) decides what the AI hears: true reports a
            // completed move and false a failed one, and units without AI skip the report.
            if (actor.Position.FinishMoveToGoal(false))
            {
                if (actor.AI)
                {
                    actor.AI.FinishMove(true);
                }
            }
            else
            if (actor.AI)
            {
                actor.AI.FinishMove(false);
            }

        }

        public override void Squeeze(DomeSceneCore scene, uint now, bool delayed)
        {
            // Undoes the registration made in Start by removing the unit from the move manager by
            // real id, stops the travel, and then tells the AI the move did not complete.
            scene.moveManager.RemoveUnit(actor.iRealId);
            actor.Position.InterruptTravelMove();
            if (actor.AI)
                actor.AI.FinishMove(false);
        }

        private void Baked(DomeSceneCore scene,int depth)
        {

        }

        private void StepForward(DomeSceneCore scene, DomeUnitCore unit)
        {
        }
    }
}
