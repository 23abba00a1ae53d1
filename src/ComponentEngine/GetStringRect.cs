using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// GUI hook: the screen rect text takes in style, above the world position pos seen by camera.
    /// </summary>
    public delegate Rect GetStringRect(string text, Camera camera, Vector3 pos, GUIStyle style);
}
