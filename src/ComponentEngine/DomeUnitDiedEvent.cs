namespace ComponentEngine
{
    /// <summary>
    /// Told when a unit of the scene dies.
    /// </summary>
    public interface DomeUnitDiedEvent
    {
        void UnitDied(DomeUnitCore unit, DomeSceneCore scene);
    }
}
