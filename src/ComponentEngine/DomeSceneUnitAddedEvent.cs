namespace ComponentEngine
{
    /// <summary>
    /// The key DomeSceneCore looks listeners up by when a unit is added; a listener is also a
    /// DomeUnitAddedEvent, which carries the call.
    /// </summary>
    public interface DomeSceneUnitAddedEvent : DomeUnitAddedEvent
    {
    }
}
