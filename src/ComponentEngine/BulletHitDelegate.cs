namespace ComponentEngine
{
    /// <summary>
    /// A bullet has hit target.
    /// </summary>
    public delegate void BulletHitDelegate(BulletHelper bullet_helper, DomeUnitCore target);
}
