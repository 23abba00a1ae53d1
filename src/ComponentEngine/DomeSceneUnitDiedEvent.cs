namespace ComponentEngine
{
    /// <summary>
    /// The key listeners of unit deaths are looked up by; a listener is also a DomeUnitDiedEvent,
    /// which carries the call.
    /// </summary>
    public interface DomeSceneUnitDiedEvent : DomeUnitDiedEvent
    {
    }
}
