namespace ComponentEngine
{
    /// <summary>
    /// 死亡同步. iBigType 1 is a kill, 5 an AI that vanishes; iSmallType 1 is a death by a
    /// critical hit.
    /// </summary>
    public class FrameDeathSync : FrameSync
    {
        public byte iBigType;
        public byte iSmallType;

        public FrameDeathSync(int role, uint frame)
            : base(role, frame)
        {
            actionType = EFrameSyncType.EDeath;
        }
    }
}
