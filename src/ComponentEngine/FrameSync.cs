namespace ComponentEngine
{
    /// <summary>
    /// 帧同步: one thing a unit (iRole) is asked to do from logic frame iBeginFrameo on. Role -1
    /// carries scene-wide messages.
    /// </summary>
    public class FrameSync
    {
        public int iRole;                   //角色id
        public uint iBeginFrameo;           //起始帧号
        public EFrameSyncType actionType;   //类型

        public FrameSync(int role, uint frame)
        {
            iRole = role;
            iBeginFrameo = frame;
        }
    }
}
