namespace ComponentEngine
{
    /// <summary>
    /// The frame message that DomeMessageFrameEvent.Prepack writes into.
    /// </summary>
    public class DomeMessageFrameBase
    {
    }
}
