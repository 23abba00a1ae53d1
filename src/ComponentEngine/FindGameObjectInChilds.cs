using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// Model hook: the child of root called name, at any depth.
    /// </summary>
    public delegate GameObject FindGameObjectInChilds(GameObject root, string name);
}
