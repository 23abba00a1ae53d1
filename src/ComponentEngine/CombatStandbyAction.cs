/*
 * Holds a unit in combat idle for a number of frames. Init turns the keep time into an expected
 * end frame. Start records the unit and its current position and plays the idle animation.
 */
using UnityEngine;

namespace ComponentEngine
{
    public class CombatStandbyAction : ActionBase
    {
        public int iKeepTime;

        public DomeUnitCore unit;

        public Vector3 position;

        public CombatStandbyAction()
        {
            metainfo.base_type = ActionEnum.kActionCombatStandby;
            metainfo.respect_affairs = AffairEnum.kAffairShock | AffairEnum.kAffairStun | AffairEnum.kAffairFreeze | AffairEnum.kAffairEnchain;
            metainfo.respect_actions = ActionEnum.kActionCombatStandby | ActionEnum.kActionMove | ActionEnum.kActionCombat | ActionEnum.kActionAgileCombat;
            metainfo.squeeze_actions = ActionEnum.kActionTravel;
        }

        public void Init(int keep_time)
        {
            iKeepTime = keep_time;
            // Uses iBeginFrameno as it stands, so the begin frame must be set before Init; for
            // example, begin 100 with keep 20 gives 120.
            iExpectedFrameno = (uint)(iBeginFrameno + keep_time);
        }

        public override void Start(DomeSceneCore scene, uint now)
        {
            unit = actor;
            position = unit.Position.CurrPosition;
            unit.Action.PlayIdle(false, 1f);
        }
    }
}
