using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// GUI hook: moves rect to where the world position pos is on the screen; false when it is not on the screen.
    /// </summary>
    public delegate bool GetWorldToScreenPoint(Vector3 pos, ref Rect rect);
}
