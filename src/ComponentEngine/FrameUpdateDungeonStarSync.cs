namespace ComponentEngine
{
    /// <summary>
    /// A dungeon star condition (iIndex) changed to state (role -1).
    /// </summary>
    public class FrameUpdateDungeonStarSync : FrameSync
    {
        public int iIndex;
        public int state;

        public FrameUpdateDungeonStarSync(int role, uint frame)
            : base(role, frame)
        {
            actionType = EFrameSyncType.EDungeonStar;
        }
    }
}
