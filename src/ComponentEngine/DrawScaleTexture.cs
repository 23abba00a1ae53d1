using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// GUI hook: draws tex into rect, scaled to the screen.
    /// </summary>
    public delegate void DrawScaleTexture(Rect rect, Texture tex);
}
