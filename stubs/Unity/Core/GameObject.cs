// Stands in for Unity's UnityEngine.GameObject: components, active state, tags, layers, the scene's registry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> scene = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool inScene, keep;
        bool m_active = true;

        /// The scene's objects (not templates loaded by Resources or bundles), active or not.
        internal static IEnumerable<GameObject> AllLive { get { return scene.ToArray().Where(g => !g.destroyed); } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            Attach(new Transform());
            if (inScene) EnterScene();
        }

        internal void EnterScene() { inScene = true; scene.Add(this); }
        internal static void ClearScene() { scene.Clear(); }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy { get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is taken as a tag here, while Unity rejects a tag that is not defined in its
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined gives null here, unlike Unity, which throws.
            return AllLive.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// A UI component turns the Transform into a RectTransform, as its RequireComponent does in Unity.
        internal Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.BecomeRect();
                return transform;
            }
            if (type.Namespace == "UnityEngine.UI" && !(transform is RectTransform)) transform.BecomeRect();
            Component c = Attach((Component)Activator.CreateInstance(type, true));
            if (c is MonoBehaviour mb && inScene && activeInHierarchy) mb.Arrive();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        internal Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

        internal Component GetComponentInChildren(Type type)
        {
            return InChildren(type).FirstOrDefault();
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

        public T[] GetComponentsInChildren<T>() { return InChildren(typeof(T)).Cast<T>().ToArray(); }

        IEnumerable<Component> InChildren(Type type)
        {
            return Tree(true).SelectMany(g => g.components).Where(type.IsInstanceOfType);
        }

        /// This object and its descendants, depth first; onlyActive skips inactive ones and what is below them.
        internal IEnumerable<GameObject> Tree(bool onlyActive)
        {
            if (onlyActive && !m_active) yield break;
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject g in child.gameObject.Tree(onlyActive)) yield return g;
        }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            bool was = activeInHierarchy;
            m_active = value;
            ActiveChanged(was);
        }

        /// Sends OnEnable/Awake or OnDisable to what became active or inactive (was = activeInHierarchy before).
        internal void ActiveChanged(bool was)
        {
            bool now = activeInHierarchy;
            if (!inScene || was == now) return;
            List<GameObject> changed = new List<GameObject> { this };
            foreach (Transform child in transform.children) changed.AddRange(child.gameObject.Tree(true));
            foreach (MonoBehaviour mb in changed.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
            {
                if (now) mb.Arrive(); else mb.Leave(false);
            }
        }

        /// <summary>
        /// No error is logged when no script has the method, unlike Unity's default
        /// SendMessageOptions.RequireReceiver.
        /// </summary>
        public void SendMessage(string methodName) { SendMessageTo(this, methodName, null); }

        /// Sends a message (e.g. OnTriggerEnter with its Collider) to every script on the object, if it is active.
        internal static void SendMessageTo(GameObject go, string msg, object arg)
        {
            if (!go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed) mb.Send(msg, arg);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            List<GameObject> tree = Tree(false).ToList();
            foreach (MonoBehaviour mb in tree.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
                if (inScene) mb.Leave(true);
            transform.Detach();
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
                scene.Remove(g);
            }
        }
    }
}
