namespace ComponentEngine
{
    /// <summary>
    /// Called from DomeSceneCore.DrawUI, far units first.
    /// </summary>
    public interface DomeSceneRenderUIEvent
    {
        void OnGUI(DomeSceneCore scene);
    }
}
