namespace ComponentEngine
{
    /// <summary>
    /// A part of a unit or scene (DomeComponentManager). Entity is the owner, set by
    /// DomeComponentManager.AddComponent before Activated is called.
    /// </summary>
    public abstract class DomeComponent
    {
        public DomeComponent()
        {
        }

        public DomeComponentManager Entity
        {
            get;
            internal set;
        }

        /// <summary>
        /// After the component has been added to its owner.
        /// </summary>
        public virtual void Activated()
        {
        }

        /// <summary>
        /// Before the component is taken off its owner.
        /// </summary>
        public virtual void Deactivated()
        {
        }

        /// <summary>
        /// Lets code write if (unit.AI) as a null check.
        /// </summary>
        public static implicit operator bool(DomeComponent exists)
        {
            return !object.ReferenceEquals(exists, null);
        }
    }
}
