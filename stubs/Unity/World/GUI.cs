// Stands in for Unity's immediate-mode GUI and GUIUtility: calls run and draw nothing; GUI.matrix is kept.
namespace UnityEngine
{
    public class GUI
    {
        public static Matrix4x4 matrix { get; set; }
        public static Color color { get; set; }

        public static void DrawTexture(Rect position, Texture image) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void BeginGroup(Rect position) { }
        public static void BeginGroup(Rect position, string text) { }
        public static void EndGroup() { }
    }

    public class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
    }
}
