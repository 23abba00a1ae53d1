namespace ComponentEngine
{
    /// <summary>
    /// A deferred piece of work handed to DomeSceneCore.Fork.
    /// </summary>
    public class DomeTinyBacon
    {
    }
}
