namespace ComponentEngine
{
    /// <summary>
    /// Resource hook: lets go of an icon that GetIcon gave.
    /// </summary>
    public delegate void FreeIcon(string name);
}
