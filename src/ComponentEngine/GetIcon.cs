using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// Resource hook: an icon texture by name, made w by h (mipmaps when minmip).
    /// </summary>
    public delegate Texture2D GetIcon(string id, int w, int h, bool minmip, bool linear);
}
