using System;
using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// 组件注册表: the live components, listed under each interface they implement, so the scene
    /// can call every listener of an event. A list handed out stays valid while it is walked:
    /// registering or unregistering puts a new list in its place.
    /// </summary>
    public static class DomeComponentMeta
    {
        private static Dictionary<Type, List<DomeComponent>> listeners = new Dictionary<Type, List<DomeComponent>>();

        /// <summary>
        /// The components registered under iface, in the order they registered; never null.
        /// </summary>
        public static List<DomeComponent> GetListenComponent(Type iface)
        {
            List<DomeComponent> list;
            if (!listeners.TryGetValue(iface, out list))
            {
                list = new List<DomeComponent>();
                listeners.Add(iface, list);
            }
            return list;
        }

        /// <summary>
        /// A component registered twice is listed once.
        /// </summary>
        public static void RegistryObject(DomeComponent component)
        {
            foreach (Type iface in component.GetType().GetInterfaces())
            {
                List<DomeComponent> list = GetListenComponent(iface);
                if (list.Contains(component))
                    continue;
                List<DomeComponent> changed = new List<DomeComponent>(list);
                changed.Add(component);
                listeners[iface] = changed;
            }
        }

        public static void UnRegistryObject(DomeComponent component)
        {
            foreach (Type iface in component.GetType().GetInterfaces())
            {
                List<DomeComponent> list = GetListenComponent(iface);
                if (!list.Contains(component))
                    continue;
                List<DomeComponent> changed = new List<DomeComponent>(list);
                changed.Remove(component);
                listeners[iface] = changed;
            }
        }
    }
}
