namespace ComponentEngine
{
    /// <summary>
    /// The key DomeSceneCore looks listeners up by when a unit is removed; a listener is also a
    /// DomeUnitRemovedEvent, which carries the call.
    /// </summary>
    public interface DomeSceneUnitRemovedEvent : DomeUnitRemovedEvent
    {
    }
}
