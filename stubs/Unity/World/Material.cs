// Stands in for Unity's Material: a shader and colour and float properties by name (a bundle's material is read as XML).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material() { }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        // A property counts as present once the material holds a value for it.
        public bool HasProperty(string propertyName)
        {
            return colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName);
        }

        // Black with alpha 0 for a colour the material does not hold, as Unity gives for a missing property.
        public Color GetColor(string propertyName)
        {
            return colors.TryGetValue(propertyName, out Color c) ? c : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
    }
}
