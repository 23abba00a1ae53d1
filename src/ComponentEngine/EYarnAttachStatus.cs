using System;

namespace ComponentEngine
{
    /// <summary>
    /// Result bits of YarnFabric.AttachAffair/AttachAction (0 = refused).
    /// </summary>
    [Flags]
    public enum EYarnAttachStatus : uint
    {
        kAttachSuccess = 1,     //加入成功
        kAttachSqueeze = 2,     //加入时被挤压(已结束)
    }
}
