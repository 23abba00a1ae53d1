using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// The real ids of every unit the server has in the scene (role -1).
    /// </summary>
    public class FrameRoleSync : FrameSync
    {
        public List<int> unitList = new List<int>();

        public FrameRoleSync(int role, uint frame)
            : base(role, frame)
        {
            actionType = EFrameSyncType.ERole;
        }
    }
}
