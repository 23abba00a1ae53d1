// Stands in for Unity's UnityEngine.MonoBehaviour: a script, sent its messages by reflection (private ones too).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// The script's method of that name taking no argument (or one, for a message with an argument).
        static MethodInfo Find(Type type, string message, int count)
        {
            if (methods.TryGetValue((type, message, count), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (c.Name == message && c.GetParameters().Length == count && !c.IsGenericMethodDefinition) { m = c; break; }
                }
            }
            methods[(type, message, count)] = m;
            return m;
        }

        /// Calls the message if this script has it; an IEnumerator result runs as a coroutine, as in Unity.
        internal void Send(string message, object arg = null)
        {
            MethodInfo m = Find(GetType(), message, arg == null ? 0 : 1);
            if (m == null) return;
            object[] args = arg == null ? null : new[] { arg };
            object result;
            try { result = m.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return; }
            if (result is IEnumerator routine) StartCoroutine(routine);
        }

        /// Called when the script's object becomes active in the scene (or it is added to an active one).
        internal void Arrive()
        {
            if (!awoken) { awoken = true; Send("Awake"); }
            if (enabled && !destroyed && go.activeInHierarchy) Send("OnEnable");
        }

        /// Called when the script's object stops being active, or the script is destroyed.
        internal void Leave(bool destroying)
        {
            if (awoken && enabled && (!destroying || go.activeInHierarchy)) Send("OnDisable");
            EngineHost.StopCoroutines(this);
            if (destroying && awoken) Send("OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            EngineHost.Step(c);
            if (!c.done) EngineHost.coroutines.Add(c);
            return c;
        }
    }
}
