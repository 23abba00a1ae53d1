using UnityEngine;

/// <summary>
/// 新的 整合后的 Buff系统
/// </summary>

namespace ComponentEngine
{
    /// <summary>
    /// Has no members.
    /// </summary>
    public class BuffManager
    {
    }
}
