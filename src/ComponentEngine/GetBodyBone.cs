using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// Model hook: the bone of a character model called name.
    /// </summary>
    public delegate GameObject GetBodyBone(GameObject root, string name);
}
