// Stands in for Unity's UnityEngine.UI graphics: Graphic, MaskableGraphic, Image, RawImage, Text (and UnityEngine.FontStyle).
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Material m_Material;

        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // The material the graphic draws with, made the first time it is asked for.
        public virtual Material material
        {
            get { return m_Material ?? (m_Material = new Material()); }
        }

        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        // Sizes the rect to the texture's pixel size.
        public override void SetNativeSize()
        {
            if (texture != null)
                rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = string.Empty;

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public FontStyle fontStyle { get; set; }

        public TextAnchor alignment { get; set; }

        // Width the text takes on one line; no font is rendered here, so a full-width (CJK) character
        // takes fontSize and any other character half of it.
        public float preferredWidth
        {
            get
            {
                float width = 0f;
                foreach (char c in text ?? string.Empty)
                    width += c > 0x7f ? fontSize : fontSize * 0.5f;
                return width;
            }
        }
    }
}
