namespace ComponentEngine
{
    /// <summary>
    /// A knockback (or other shift) of unit has ended.
    /// </summary>
    public delegate void ShiftEndDelegate(DomeUnitCore unit);
}
