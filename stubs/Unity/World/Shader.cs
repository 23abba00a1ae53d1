// Stands in for Unity's Shader: a name; Find gives the same Shader for the same name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        public Shader() { }

        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out Shader s))
                found[name] = s = new Shader { name = name };
            return s;
        }

        public static void WarmupAllShaders() { }
    }
}
