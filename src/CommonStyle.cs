/*
 * Declares static GUIStyle fields shared by UI drawing, plus a private load flag.
 */
using UnityEngine;

public class CommonStyle
{
    public static GUIStyle orangeSquareBtnStyle;
    public static GUIStyle borderStyle;
    public static GUIStyle sliderBarStyle;
    public static GUIStyle loginBtnStle;
    static bool hadLoadStyle;
}
