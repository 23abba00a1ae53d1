namespace ComponentEngine
{
    /// <summary>
    /// Log hook for warnings.
    /// </summary>
    public delegate void LogWarning(string msg);
}
