namespace ComponentEngine
{
    /// <summary>
    /// Resource hook: the resource name of a table resource id.
    /// </summary>
    public delegate string ResourceName(int resID);
}
