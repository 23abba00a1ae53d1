namespace ComponentEngine
{
    /// <summary>
    /// The unit has been hit.
    /// </summary>
    public delegate void PlayHitDelegate(HitHelper hit_helper);
}
