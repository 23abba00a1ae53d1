using System.Collections.Generic;
using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// Model hook: adds every node under root to nodes by name.
    /// </summary>
    public delegate void EnumNode(Transform root, ref Dictionary<string, Transform> nodes);
}
