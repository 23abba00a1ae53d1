namespace ComponentEngine
{
    /// <summary>
    /// Log hook.
    /// </summary>
    public delegate void Log(string msg);
}
