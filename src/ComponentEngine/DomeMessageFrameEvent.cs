namespace ComponentEngine
{
    /// <summary>
    /// A unit event that packs itself into an outgoing frame message.
    /// </summary>
    public interface DomeMessageFrameEvent
    {
        void Prepack(DomeMessageFrameBase frame_data, object stack_data);
    }
}
