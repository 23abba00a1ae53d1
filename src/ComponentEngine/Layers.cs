using UnityEngine;

namespace ComponentEngine
{
    /// <summary>
    /// 层: the layers of things that move or come and go (the player 8, monsters 14, DisChecker
    /// spheres 15, trap triggers 17, units passing through others 25). Rays for ground and walls
    /// leave them out.
    /// </summary>
    public static class Layers
    {
        public static int LAYER_MASK_DYNAMIC = (1 << 8) | (1 << 14) | (1 << 15) | (1 << 17) | (1 << 25);

        /// <summary>
        /// Puts go and everything under it on layer.
        /// </summary>
        public static void SetLayer(GameObject go, int layer)
        {
            if (go == null)
                return;
            go.layer = layer;
            foreach (Transform child in go.transform)
            {
                SetLayer(child.gameObject, layer);
            }
        }
    }
}
