namespace ComponentEngine
{
    /// <summary>
    /// Told when a dead unit of the scene comes back to life.
    /// </summary>
    public interface DomeUnitReliveEvent
    {
        void UnitRelive(DomeUnitCore unit, DomeSceneCore scene);
    }
}
