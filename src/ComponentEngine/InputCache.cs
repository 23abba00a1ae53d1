using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 输入缓存: one input of the local player (an attack or a move), kept until the next logic
    /// frame turns it into a FrameSync.
    /// </summary>
    public class InputCache
    {
        public InputType Type;
        public int iSkillId;
        public byte skillType;
        public bool isAiAction;
        public int iCurrFrameNumber;
        public int iRole;
        public Vector3 startMovePos;
        public Vector3 goalPos;
        public EMoveType iMoveType;
    }
}
