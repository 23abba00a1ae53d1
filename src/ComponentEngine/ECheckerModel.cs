namespace ComponentEngine
{
    /// <summary>
    /// Which crossings a DisChecker reports: units entering its sphere or units leaving it.
    /// </summary>
    public enum ECheckerModel
    {
        EEnter,
        EExit,
    }
}
