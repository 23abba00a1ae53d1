using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// GUI hook: a w by h screen rect above the world position pos seen by camera.
    /// </summary>
    public delegate Rect GetRect(float w, float h, Camera camera, Vector3 pos);
}
