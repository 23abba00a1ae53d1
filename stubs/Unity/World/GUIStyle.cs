// Stands in for Unity's GUIStyle, GUIStyleState, GUIContent and TextAnchor: text styles for the immediate-mode GUI.
namespace UnityEngine
{
    public sealed class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public Font font { get; set; }
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();

        // Every character as wide as the font size (the default font's 13 when none is set), one line high.
        public Vector2 CalcSize(GUIContent content)
        {
            int size = fontSize > 0 ? fontSize : 13;
            return new Vector2((content.text ?? "").Length * size, size);
        }
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIContent
    {
        internal readonly string text;

        public GUIContent(string text) { this.text = text; }
    }

    public enum TextAnchor
    {
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerCenter = 7
    }
}
