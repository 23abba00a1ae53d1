// Stands in for Unity's UnityEngine.Behaviour: a component that can be enabled or disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool m_enabled = true;

        internal void SetEnabledQuietly(bool value) { m_enabled = value; }

        public virtual bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && go.activeInHierarchy)
                {
                    if (value) mb.Send("OnEnable"); else mb.Send("OnDisable");
                }
            }
        }
    }
}
