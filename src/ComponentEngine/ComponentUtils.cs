/*
 * Shared scale factors for images and GUI, all starting at 1, a near-zero test for doubles, and
 * static helper members of several types that are declared without initializers and keep their
 * defaults until assigned.
 */
using System;
using UnityEngine;

namespace ComponentEngine
{
    public class ComponentUtils
    {
        public static float imageScaleX = 1.0f;
        public static float imageScaleY = 1.0f;
        public static Vector2 gui_scale = new Vector2(1.0f, 1.0f);

        // 双精度浮点数是否约等于0
        public static bool IsZero(double value)
        {
            // Anything under 1e-8 in absolute size counts as zero, so 5e-9 gives true and 2e-8
            // gives false; NaN gives false because any comparison with NaN fails.
            return Math.Abs(value) < 1e-8;
        }

        public static LoadAsset LoadAsset;
        public static UnLoadAsset UnLoadAsset;
        public static SetCopyFile SetCopyFile;
        public static GetStringRect GetStringRect;
        public static GetRect GetRect;
        public static ZoomGameObject ZoomGameObject;
        public static GetTerrainPos GetTerrainPos;
        public static GetWorldToScreenPoint GetWorldToScreenPoint;
        public static FindGameObjectInChilds FindGameObjectInChilds;
        public static GetBodyBone GetBodyBone;
        public static EnumNode EnumNode;
        public static TweenExpoEaseOut TweenExpoEaseOut;
        public static GetCombatPromptColor GetCombatPromptColor;
    }
}
