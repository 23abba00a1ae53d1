namespace ComponentEngine.Extend
{
    /// <summary>
    /// 发射形状: the area an emitter spreads its bullets over.
    /// </summary>
    public enum EmitShape
    {
        Square,     //方形: width across, length forward
        Circular,   //圆形/环形: between start_radius and end_radius, within fan_angle
    }
}
