namespace ComponentEngine
{
    /// <summary>
    /// 碰撞体: the collision object a cast checks against (DomeSceneCore.localcastColobj).
    /// </summary>
    public class Colobj
    {
    }
}
