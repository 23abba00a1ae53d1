using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// Resource hook: a UI texture by name from the UI folder dir.
    /// </summary>
    public delegate Texture2D LoadUI(string name, string dir);
}
