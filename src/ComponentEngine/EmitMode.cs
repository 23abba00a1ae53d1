namespace ComponentEngine.Extend
{
    /// <summary>
    /// 发射方式: how the bullets of one emitter are placed in its shape.
    /// </summary>
    public enum EmitMode
    {
        Random, //随机: anywhere in the shape
        Spread, //扩散: evenly across the shape
    }
}
