namespace ComponentEngine
{
    /// <summary>
    /// Told when a unit is removed from the scene.
    /// </summary>
    public interface DomeUnitRemovedEvent
    {
        void UnitRemoved(DomeUnitCore unit, DomeSceneCore scene);
    }
}
