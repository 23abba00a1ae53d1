namespace ComponentEngine
{
    /// <summary>
    /// Told when a unit is added to the scene.
    /// </summary>
    public interface DomeUnitAddedEvent
    {
        void UnitAdded(DomeUnitCore unit, DomeSceneCore scene);
    }
}
