// Stands in for Unity's asset types: Texture, Texture2D, RenderTexture, TextureFormat, Sprite, TextAsset, Font, ScriptableObject (art is not decoded).
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }

        /// Takes the size from a PNG's header; the pixels are not decoded.
        internal bool ReadSize(byte[] png)
        {
            if (png == null || png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G') return false;
            width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            return true;
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) { this.width = width; this.height = height; }
        internal Texture2D() { }
        public bool LoadImage(byte[] data) { pixels = null; return ReadSize(data); }

        // A blank image's pixels (clear) until set.
        Color[] pixels;
        public Color[] GetPixels() { return (Color[])(pixels ?? new Color[width * height]).Clone(); }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        public void Apply() { }
    }

    // What a camera draws into (nothing is drawn here).
    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public enum TextureFormat { ARGB32 = 5 }

    public sealed class Sprite : Object { }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes { get { return (byte[])data.Clone(); } }
        public string text { get { return new StreamReader(new MemoryStream(data)).ReadToEnd(); } }
    }

    public class Font : Object { }

    public class ScriptableObject : Object { }
}
