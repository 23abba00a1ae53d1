namespace ComponentEngine
{
    /// <summary>
    /// A bullet has been fired.
    /// </summary>
    public delegate void EmitBulletDelegate(BulletHelper bullet_helper);
}
