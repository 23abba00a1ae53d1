namespace ComponentEngine
{
    /// <summary>
    /// Marks a component that the behaviour-tree and scene code talk to through its own public
    /// methods; it asks for nothing beyond DomeComponent.
    /// </summary>
    public interface DomeInterface
    {
    }
}
