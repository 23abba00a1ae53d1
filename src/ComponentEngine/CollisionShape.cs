namespace ComponentEngine.Extend
{
    /// <summary>
    /// 碰撞形状: the area around a bullet that Collision.Detect tests.
    /// </summary>
    public enum CollisionShape
    {
        Sphere,     //球形
        Square,     //方形
        Circular,   //圆形/环形
        Fan,        //扇形
    }
}
