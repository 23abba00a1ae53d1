namespace ComponentEngine
{
    /// <summary>
    /// Called every logic frame (10 a second) by DomeSceneCore.FixedUpdate.
    /// </summary>
    public interface DomeSceneFixedUpdateEvent
    {
        void FixedUpdated(DomeSceneCore scene);
    }
}
