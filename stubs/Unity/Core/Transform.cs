// Stands in for Unity's UnityEngine.Transform: parent and children, paths, local and world placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 m_localPosition = new Vector3(0, 0, 0), m_localScale = new Vector3(1, 1, 1);
        Quaternion m_localRotation = Quaternion.identity;

        public Transform parent { get { return m_parent; } set { SetParent(value); } }
        /// <summary>
        /// Internal here; Unity's root is public.
        /// </summary>
        internal Transform root { get { return m_parent == null ? this : m_parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = go.activeInHierarchy;
            Detach();
            m_parent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? new Vector3(1, 1, 1) : p.lossyScale;
                m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            go.ActiveChanged(was);
        }

        internal void Detach()
        {
            if (m_parent != null) m_parent.children.Remove(this);
            m_parent = null;
        }

        public void DetachChildren()
        {
            foreach (Transform c in children.ToArray()) c.SetParent(null);
        }

        public void SetAsLastSibling()
        {
            // A root transform keeps its place here; Unity moves it to the end of the scene's
            // roots.
            if (m_parent == null) return;
            m_parent.children.Remove(this);
            m_parent.children.Add(this);
        }

        /// A child by path ("a/b/c"), as Unity's Find/FindChild; inactive children are found too.
        public Transform FindChild(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        /// <summary>
        /// Set only in this stub; Unity's eulerAngles can also be read.
        /// </summary>
        public Vector3 eulerAngles { set { rotation = Quaternion.Euler(value); } }

        /// <summary>
        /// Multiplies scales axis by axis and ignores the parents' rotation, which Unity's
        /// lossyScale takes into account.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                if (m_parent == null) return m_localScale;
                Vector3 p = m_parent.lossyScale;
                return new Vector3(p.x * m_localScale.x, p.y * m_localScale.y, p.z * m_localScale.z);
            }
        }

        public Vector3 forward
        {
            get { return rotation * new Vector3(0, 0, 1); }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        /// <summary>
        /// Internal here, unlike Unity's public TransformPoint and InverseTransformPoint.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = m_localRotation * new Vector3(p.x * m_localScale.x, p.y * m_localScale.y, p.z * m_localScale.z) + m_localPosition;
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = m_parent == null ? p : m_parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_localRotation) * (inParent - m_localPosition);
            return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        /// Puts a RectTransform in this Transform's place (as adding a UI component does in Unity).
        internal void BecomeRect()
        {
            RectTransform r = new RectTransform();
            r.go = go;
            r.m_parent = m_parent;
            if (m_parent != null) m_parent.children[m_parent.children.IndexOf(this)] = r;
            r.children.AddRange(children);
            foreach (Transform c in children) c.m_parent = r;
            r.m_localPosition = m_localPosition;
            r.m_localRotation = m_localRotation;
            r.m_localScale = m_localScale;
            go.components[0] = r;
            destroyed = true;
        }

        /// Copies the placement of another transform (Instantiate).
        internal virtual void CopyFrom(Transform t)
        {
            m_localPosition = t.m_localPosition;
            m_localRotation = t.m_localRotation;
            m_localScale = t.m_localScale;
        }
    }
}
