using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// Resource hook: a prefab by name.
    /// </summary>
    public delegate GameObject GetPrefab(string name);
}
