using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// Scene hook: moves pos onto the ground, height above it.
    /// </summary>
    public delegate void GetTerrainPos(ref Vector3 pos, float height = 0f);
}
