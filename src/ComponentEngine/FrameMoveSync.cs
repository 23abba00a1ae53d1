using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 移动同步: move from startPos to goalPos. dir is the flat direction of the move; fSpeed 0
    /// means the unit's own move speed.
    /// </summary>
    public class FrameMoveSync : FrameSync
    {
        public EMoveType iType;
        public Vector3 startPos;
        public Vector3 goalPos;
        public Vector3 dir;
        public float fSpeed;

        public FrameMoveSync(int role, uint frame, Vector3 start, Vector3 goal, EMoveType type)
            : base(role, frame)
        {
            actionType = EFrameSyncType.EMove;
            startPos = start;
            goalPos = goal;
            iType = type;
            dir = goal - start;
            dir.y = 0;
            dir.Normalize();
        }
    }
}
