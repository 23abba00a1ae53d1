namespace ComponentEngine
{
    /// <summary>
    /// The key listeners of relived units are looked up by; a listener is also a
    /// DomeUnitReliveEvent, which carries the call.
    /// </summary>
    public interface DomeSceneUnitReliveEvent : DomeUnitReliveEvent
    {
    }
}
