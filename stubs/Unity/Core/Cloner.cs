// Stands in for Unity's Instantiate: a deep copy of a GameObject hierarchy, references inside it pointing at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static GameObject Clone(GameObject original)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Shell(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
            List<GameObject> tree = copy.Tree(false).ToList();
            foreach (GameObject g in tree) g.EnterScene();
            foreach (GameObject g in tree)
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) if (!mb.awoken) mb.Arrive();
            return copy;
        }

        /// The objects and components, without their fields yet.
        static GameObject Shell(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(original.name, false) { layer = original.layer, tag = original.tag };
            map[original] = go;
            if (original.transform is RectTransform) go.transform.BecomeRect();
            go.transform.CopyFrom(original.transform);
            map[original.transform] = go.transform;
            if (!original.activeSelf) go.SetActive(false);
            foreach (Component c in original.components.Skip(1))
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            if (parent != null) { go.transform.m_parent = parent; parent.children.Add(go.transform); }
            foreach (Transform child in original.transform.children) Shell(child.gameObject, go.transform, map);
            return go;
        }

        /// Copies the fields a type and its bases declare below Component (the engine's own bookkeeping stays).
        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            // Copies every declared field, private and unserialised ones included, whereas Unity's
            // Instantiate copies only serialised fields and leaves the rest at their initial
            // values.
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields)) f.SetValue(to, Copy(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).SetEnabledQuietly(b.enabled);
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            // Engine objects outside the copied tree stay shared, as in Unity; delegates always
            // come out null here.
            if (value is Object || value is Delegate || value is Type) return value is Delegate ? null : value;
            Type type = value.GetType();
            if (value is Array array)
            {
                Array a = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = a;
                for (int i = 0; i < a.Length; i++) a.SetValue(Copy(array.GetValue(i), map), i);
                return a;
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System") && !(value is IList) && !(value is IDictionary)) return value;
            object copy = type.GetConstructor(Fields, Type.EmptyTypes) != null ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            map[value] = copy;
            if (value is IList list)
            {
                Type item = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                if (!typeof(Delegate).IsAssignableFrom(item)) foreach (object o in list) ((IList)copy).Add(Copy(o, map));
            }
            else if (value is IDictionary dict)
            {
                // Dictionaries are deep-copied entry by entry, which Unity, not serialising them,
                // does not do.
                foreach (DictionaryEntry e in dict) ((IDictionary)copy)[Copy(e.Key, map)] = Copy(e.Value, map);
            }
            else
            {
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Fields)) f.SetValue(copy, Copy(f.GetValue(value), map));
            }
            return copy;
        }
    }
}
