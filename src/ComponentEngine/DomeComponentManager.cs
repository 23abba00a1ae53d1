using System;
using System.Collections.Generic;

namespace ComponentEngine
{
    /// <summary>
    /// 组件管理: a bag of components (at most one of each type), the base of scenes and units.
    /// </summary>
    public class DomeComponentManager
    {
        public int iRealId;                 //唯一id
        public EUnitType uType;             //单位类型

        private List<DomeComponent> components = new List<DomeComponent>();

        public DomeComponentManager()
        {
        }

        /// <summary>
        /// Adds a new T, sets its Entity and activates it. If a T is already there, that one is
        /// returned.
        /// </summary>
        public T AddComponent<T>() where T : DomeComponent, new()
        {
            T component = GetComponent<T>();
            if (component != null)
                return component;
            component = new T();
            component.Entity = this;
            components.Add(component);
            component.Activated();
            return component;
        }

        public T GetComponent<T>() where T : DomeComponent
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i].GetType() == typeof(T))
                    return (T)components[i];
            }
            return null;
        }

        /// <summary>
        /// Takes the component off without deactivating it; the caller does that first.
        /// </summary>
        public void RemoveComponent(Type type)
        {
            components.RemoveAll(delegate(DomeComponent c) { return c.GetType() == type; });
        }

        /// <summary>
        /// A copy, so the caller may remove components while walking it.
        /// </summary>
        public List<DomeComponent> GetAllComponents()
        {
            return new List<DomeComponent>(components);
        }

        public PositionComponent Position
        {
            get { return GetComponent<PositionComponent>(); }
        }

        public ActionComponent Action
        {
            get { return GetComponent<ActionComponent>(); }
        }

        public CombatPartComponent CombatPart
        {
            get { return GetComponent<CombatPartComponent>(); }
        }

        public AttackQueueComponent AttackQueue
        {
            get { return GetComponent<AttackQueueComponent>(); }
        }

        public MountComponent Mount
        {
            get { return GetComponent<MountComponent>(); }
        }

        public WingComponent Wing
        {
            get { return GetComponent<WingComponent>(); }
        }

        public RoleTransparentComponent RoleTransparent
        {
            get { return GetComponent<RoleTransparentComponent>(); }
        }
    }
}
