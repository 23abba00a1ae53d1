using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// Model hook: scales a model and what hangs under it.
    /// </summary>
    public delegate void ZoomGameObject(Transform trans, float scale);
}
