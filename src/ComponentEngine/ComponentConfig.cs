/*
 * Mutable static settings shared across the engine: shadow and effect switches, a close-attack
 * angle, font sizes for names, bubbles and text, an external-resource flag and an alert radius,
 * plus a font, bubble texture, language and sound volume left at their defaults.
 */
using UnityEngine;

namespace ComponentEngine
{
    public class ComponentConfig
    {
        public static bool isSupportShadow = false;
        public static bool ShowOtherPlayerVisualEffect = true;
        public static float CLOSE_ATTACK_CORRECTION_ANGLE = 60.0f;
        // 其他玩家和怪物的名字字体大小
        public static int OtherPlayerNameSize = 18;
        // 自己玩家的名字字体大小
        public static int LocalPlayerNameSize = 20;
        // 师傅名字字体大小
        public static int MasterNameSize = 16;
        // 阵营名字字体大小
        public static int CampNameSize = 18;
        // 气泡字体大小
        public static int MsgBubbleSize = 24;
        // 字符流字体大小
        public static int MyTextViewSize = 28;
        //是否使用外部资源
        public static bool EXTERNAL_RES = true;
        //警戒半径
        public static float ALERT_RADIUS_IN_FUBEN = 200.0f;
        /// <summary>
        /// These start null and fSoundVolume starts at 0, so any reader must handle the unset case
        /// until something assigns them.
        /// </summary>
        public static Font commonFont = null;
        public static Texture2D MsgBubbleBgTex = null;
        public static string language = null;
        public static float fSoundVolume;

    }
}
