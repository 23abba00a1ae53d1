namespace ComponentEngine
{
    /// <summary>
    /// Called every frame by DomeSceneCore.Update.
    /// </summary>
    public interface DomeSceneUpdateEvent
    {
        void Updated(DomeSceneCore scene);
    }
}
