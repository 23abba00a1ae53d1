using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 寻路移动同步: travel to goalPos, arriving by iEndFameno. actionFlag is 1 for a run, 2 for a
    /// sprint, 3 for a move after an attack.
    /// </summary>
    public class FrameTravelSync : FrameSync
    {
        public Vector3 startPos;
        public Vector3 goalPos;
        public Vector3 faceDir;             //到达后的朝向
        public float fSpeed;
        public float fAnimationSpeed = 1f;
        public byte actionFlag = (byte)ACTION_FLAG.BASIC;
        public bool needToFace;
        public bool isLocalPlayer;
        public bool isAiControl;
        public uint iEndFameno;

        public FrameTravelSync(int role, uint frame)
            : base(role, frame)
        {
            actionType = EFrameSyncType.ETravel;
        }
    }
}
