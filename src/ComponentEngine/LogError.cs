namespace ComponentEngine
{
    /// <summary>
    /// Log hook for errors.
    /// </summary>
    public delegate void LogError(string msg);
}
