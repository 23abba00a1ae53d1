/*
 * Builds the shared text palette and prebuilt GUIStyle tables for UI labels. Load fills an
 * 18-entry color array and a parallel array of the same colors as strings from Utils.ColorToHex.
 * It also fills a color map keyed by NameType and six style arrays, each holding one style per
 * palette color at a fixed font size and alignment. Styles copy the font reference and sizes from
 * CommonFont when they are built, so CommonFont.Load(true) must run first. Rescaling sizes
 * afterward leaves these styles unchanged until Load runs again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommonText
{
    /// <summary>
    /// Keys of nameColors. Load adds exactly one entry per member, so a lookup by any member
    /// succeeds once Load has run.
    /// </summary>
    public enum NameType
    {
        Player,// 自身
        OtherPlayer,// 他人
        TongZYPlayer,// 同阵营
        TongZYPet,// 同阵营宠物

        DiDuiZYPlayer,// 敌对
        DiDuiZYPet,// 敌对宠物

        PuTongGuaiWu,// 普通供怪物
        JingYingGuaiWu,// 精英怪物
        BOSS,// BOSS

        GongHui,// 公会
        ZhenYingZhiWei,// 阵营职位
        ChengHao,// 称号

        NPC,//NPC
    }

    /// <summary>
    /// Palette indexed 0 to 17. The same index selects the matching string in strTextColors and the
    /// matching style in every style array.
    /// </summary>
    public static Color[] textColors;
    public static string[] strTextColors;

    /// <summary>
    /// Name colors. Several repeat palette entries: NPC equals index 17 and ChengHao equals index
    /// 3.
    /// </summary>
    public static Dictionary<NameType, Color> nameColors;

    /// <summary>
    /// Style arrays named by font size and alignment. Each is sized to textColors.Length, so the
    /// style at index i draws in textColors[i].
    /// </summary>
    public static GUIStyle[] str16middleStyles;
    public static GUIStyle[] str22leftStyles;
    public static GUIStyle[] str22rightStyles;
    public static GUIStyle[] str24middleStyles;
    public static GUIStyle[] str26middleStyles;
    public static GUIStyle[] str30middleStyles;

    /// <summary>
    /// Rebuilds every table from scratch on each call. isLoad is not read, so Load(false) rebuilds
    /// the tables too and releases nothing.
    /// </summary>
    public static void Load(bool isLoad)
    {
        textColors = new Color[18];
        // Scale for 0-255 channel values: 244 * k is about 0.957. Alpha stays at the Color
        // constructor's default of 1.
        float k = 1 / 255f;
        textColors[0] = new Color(244f * k, 244f * k, 244f * k);
        textColors[1] = new Color(63f * k, 174f * k, 76f * k);
        textColors[2] = new Color(103f * k, 118f * k, 229f * k);
        textColors[3] = new Color(141f * k, 50f * k, 171f * k);
        textColors[4] = new Color(245f * k, 128f * k, 3f * k);
        textColors[5] = new Color(219f * k, 212f * k, 7f * k);
        textColors[6] = new Color(254f * k, 112f * k, 249f * k);
        textColors[7] = new Color(226f * k, 0f, 0f);
        textColors[8] = new Color(45f * k, 45f * k, 45f * k);
        textColors[9] = new Color(138f * k, 138f * k, 138f * k);
        textColors[10] = new Color(191f * k, 191f * k, 191f * k);
        textColors[11] = new Color(131f * k, 208f * k, 69f * k);
        textColors[12] = new Color(228f * k, 201f * k, 127f * k);
        textColors[13] = new Color(140f * k, 250f * k, 207f * k);
        textColors[14] = new Color(199f * k, 160f * k, 139f * k);
        textColors[15] = new Color(151f * k, 85f * k, 85f * k);
        textColors[16] = new Color(86f * k, 56f * k, 30f * k);
        textColors[17] = new Color(255f * k, 213f * k, 16f * k);

        // Computed after textColors is filled, so each string matches the color at the same index.
        // Changing a color above needs no second edit here.
        strTextColors = new string[18];
        strTextColors[0] = Utils.ColorToHex(textColors[0]);
        strTextColors[1] = Utils.ColorToHex(textColors[1]);
        strTextColors[2] = Utils.ColorToHex(textColors[2]);
        strTextColors[3] = Utils.ColorToHex(textColors[3]);
        strTextColors[4] = Utils.ColorToHex(textColors[4]);
        strTextColors[5] = Utils.ColorToHex(textColors[5]);
        strTextColors[6] = Utils.ColorToHex(textColors[6]);
        strTextColors[7] = Utils.ColorToHex(textColors[7]);
        strTextColors[8] = Utils.ColorToHex(textColors[8]);
        strTextColors[9] = Utils.ColorToHex(textColors[9]);
        strTextColors[10] = Utils.ColorToHex(textColors[10]);
        strTextColors[11] = Utils.ColorToHex(textColors[11]);
        strTextColors[12] = Utils.ColorToHex(textColors[12]);
        strTextColors[13] = Utils.ColorToHex(textColors[13]);
        strTextColors[14] = Utils.ColorToHex(textColors[14]);
        strTextColors[15] = Utils.ColorToHex(textColors[15]);
        strTextColors[16] = Utils.ColorToHex(textColors[16]);
        strTextColors[17] = Utils.ColorToHex(textColors[17]);

        // A fresh dictionary on each call keeps Add from throwing on keys left by an earlier Load.
        nameColors = new Dictionary<NameType, Color>();
        nameColors.Add(NameType.Player, new Color(244f * k, 244f * k, 244f * k));
        nameColors.Add(NameType.OtherPlayer, new Color(191f * k, 191f * k, 191f * k));
        nameColors.Add(NameType.TongZYPlayer, new Color(35f * k, 159f * k, 255f * k));
        nameColors.Add(NameType.TongZYPet, new Color(9f * k, 97f * k, 217f * k));
        nameColors.Add(NameType.DiDuiZYPlayer, new Color(236f * k, 30f * k, 30f * k));
        nameColors.Add(NameType.DiDuiZYPet, new Color(182f * k, 17f * k, 17f * k));
        nameColors.Add(NameType.PuTongGuaiWu, new Color(160f * k, 160f * k, 160f * k));
        nameColors.Add(NameType.JingYingGuaiWu, new Color(174f * k, 46f * k, 145f * k));
        nameColors.Add(NameType.BOSS, new Color(235f * k, 144f * k, 37f * k));
        nameColors.Add(NameType.GongHui, new Color(145f * k, 255f * k, 19f * k));
        nameColors.Add(NameType.ZhenYingZhiWei, new Color(219f * k, 212f * k, 7f * k));
        nameColors.Add(NameType.ChengHao, new Color(141f * k, 50f * k, 171f * k));
        nameColors.Add(NameType.NPC, new Color(255f * k, 213f * k, 16f * k));

        // Font and size are copied now. Each style keeps the font reference held at this moment
        // even if CommonFont.Load(false) later clears the shared field.
        str16middleStyles = new GUIStyle[textColors.Length];
        for (int i = 0; i < str16middleStyles.Length; i++)
        {
            str16middleStyles[i] = new GUIStyle();
            str16middleStyles[i].font = CommonFont.commonFont;
            str16middleStyles[i].fontSize = CommonFont.Size16;
            str16middleStyles[i].alignment = TextAnchor.MiddleCenter;
            // wordWrap breaks text that is longer than the draw rectangle into lines inside it,
            // instead of letting it run past the edge.
            str16middleStyles[i].wordWrap = true;
            str16middleStyles[i].normal.textColor = textColors[i];
        }

        // The left and right variants share one loop because both arrays have the same length.
        // Only their alignment differs.
        str22leftStyles = new GUIStyle[textColors.Length];
        str22rightStyles = new GUIStyle[textColors.Length];
        for (int i = 0; i < str22leftStyles.Length; i++)
        {
            str22leftStyles[i] = new GUIStyle();
            str22leftStyles[i].font = CommonFont.commonFont;
            str22leftStyles[i].fontSize = CommonFont.Size22;
            str22leftStyles[i].alignment = TextAnchor.MiddleLeft;
            str22leftStyles[i].wordWrap = true;
            str22leftStyles[i].normal.textColor = textColors[i];

            str22rightStyles[i] = new GUIStyle();
            str22rightStyles[i].font = CommonFont.commonFont;
            str22rightStyles[i].fontSize = CommonFont.Size22;
            str22rightStyles[i].alignment = TextAnchor.MiddleRight;
            str22rightStyles[i].wordWrap = true;
            str22rightStyles[i].normal.textColor = textColors[i];
        }

        // Same pattern at Size24, centered.
        str24middleStyles = new GUIStyle[textColors.Length];
        for (int i = 0; i < str24middleStyles.Length; i++)
        {
            str24middleStyles[i] = new GUIStyle();
            str24middleStyles[i].font = CommonFont.commonFont;
            str24middleStyles[i].fontSize = CommonFont.Size24;
            str24middleStyles[i].alignment = TextAnchor.MiddleCenter;
            str24middleStyles[i].wordWrap = true;
            str24middleStyles[i].normal.textColor = textColors[i];
        }

        str26middleStyles = new GUIStyle[textColors.Length];
        for (int i = 0; i < str26middleStyles.Length; i++)
        {
            str26middleStyles[i] = new GUIStyle();
            str26middleStyles[i].font = CommonFont.commonFont;
            str26middleStyles[i].fontSize = CommonFont.Size26;
            str26middleStyles[i].alignment = TextAnchor.MiddleCenter;
            str26middleStyles[i].wordWrap = true;
            str26middleStyles[i].normal.textColor = textColors[i];
        }

        // The largest size, Size30, is also copied at build time, so it does not follow later
        // rescaling.
        str30middleStyles = new GUIStyle[textColors.Length];
        for (int i = 0; i < str30middleStyles.Length; i++)
        {
            str30middleStyles[i] = new GUIStyle();
            str30middleStyles[i].font = CommonFont.commonFont;
            str30middleStyles[i].fontSize = CommonFont.Size30;
            str30middleStyles[i].alignment = TextAnchor.MiddleCenter;
            str30middleStyles[i].wordWrap = true;
            str30middleStyles[i].normal.textColor = textColors[i];
        }
    }

}
