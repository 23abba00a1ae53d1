// Stands in for Unity's prefab files: reads the plain prefab text (one object a line) into a template GameObject.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// A line is `Name Component Component…`, indented two spaces a level below its parent; a leading `-`
    /// makes the object inactive. A line `.Component.member = value`, indented like a child of its object,
    /// sets a field or property (public or not): numbers, strings, booleans, enum names, "x,y[,z[,w]]" for
    /// vectors, colours and rects, a path from the prefab root ("." the root) for a GameObject or a component
    /// of the member's type on it (else a Resources prefab of that path), or a Resources path for another asset.
    /// Blank lines and `#` lines are skipped.
    internal static class Prefab
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// A type by simple (or full) name across the loaded assemblies, deriving from baseType.
        internal static Type FindType(string name, Type baseType)
        {
            string key = name + "|" + baseType.FullName;
            if (types.TryGetValue(key, out Type found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
                found = all.FirstOrDefault(t => (t.Name == name || t.FullName == name) && baseType.IsAssignableFrom(t));
                if (found != null) break;
            }
            if (found != null) types[key] = found;
            return found;
        }

        internal static GameObject Read(IEnumerable<string> lines)
        {
            List<GameObject> stack = new List<GameObject>();
            List<(GameObject go, string member, string value)> sets = new List<(GameObject, string, string)>();
            foreach (string raw in lines)
            {
                string text = raw.TrimEnd('\r');
                string line = text.TrimStart(' ');
                if (line.Length == 0 || line[0] == '#') continue;
                int depth = (text.Length - line.Length) / 2;
                if (line[0] == '.')
                {
                    int eq = line.IndexOf(" = ", StringComparison.Ordinal);
                    sets.Add((stack[depth - 1], line.Substring(1, eq - 1), line.Substring(eq + 3)));
                    continue;
                }
                bool inactive = line[0] == '-';
                string[] parts = line.TrimStart('-').Split(' ', StringSplitOptions.RemoveEmptyEntries);
                GameObject go = new GameObject(parts[0], false);
                foreach (string comp in parts.Skip(1))
                {
                    Type t = FindType(comp, typeof(Component));
                    if (t == null) Debug.LogError("Prefab: no component type " + comp);
                    else go.AddComponent(t);
                }
                if (inactive) go.SetActive(false);
                if (depth > 0) go.transform.SetParent(stack[depth - 1].transform, false);
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(go);
            }
            if (stack.Count == 0) return null;
            foreach (var s in sets) Set(stack[0], s.go, s.member, s.value);
            return stack[0];
        }

        static void Set(GameObject root, GameObject go, string member, string value)
        {
            int dot = member.IndexOf('.');
            string compName = member.Substring(0, dot), name = member.Substring(dot + 1);
            Component comp = go.components.FirstOrDefault(c => Names(c.GetType()).Contains(compName));
            if (comp == null) { Debug.LogError("Prefab: " + go.name + " has no " + compName); return; }
            for (Type t = comp.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(name, all);
                if (f != null) { f.SetValue(comp, Convert(root, value, f.FieldType)); return; }
                PropertyInfo p = t.GetProperty(name, all);
                if (p != null && p.CanWrite) { p.SetValue(comp, Convert(root, value, p.PropertyType)); return; }
            }
            Debug.LogError("Prefab: " + compName + " has no member " + name);
        }

        static IEnumerable<string> Names(Type t)
        {
            for (; t != null; t = t.BaseType) yield return t.Name;
        }

        static object Convert(GameObject root, string value, Type type)
        {
            if (type == typeof(string)) return value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"' ? value.Substring(1, value.Length - 2) : value;
            if (type.IsEnum) return Enum.Parse(type, value, true);
            if (type.IsPrimitive) return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (type.IsValueType)
            {
                object[] nums = value.Split(',').Select(v => (object)float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                ConstructorInfo ctor = type.GetConstructors().First(c => c.GetParameters().Length == nums.Length && c.GetParameters().All(q => q.ParameterType == typeof(float)));
                return ctor.Invoke(nums);
            }
            if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
            {
                GameObject g = value == "." ? root : root.transform.FindChild(value)?.gameObject ?? Resources.Load(value, typeof(GameObject)) as GameObject;
                if (g == null) { Debug.LogError("Prefab: no object " + value); return null; }
                return type == typeof(GameObject) ? g : (object)g.GetComponent(type);
            }
            return Resources.Load(value, type);
        }
    }
}
