namespace ComponentEngine
{
    /// <summary>
    /// A unit entered (enter true) or left a DisChecker's sphere; event_id is the checker's.
    /// </summary>
    public delegate void DomeChangeEvent(bool enter, DomeUnitCore unit, int event_id);
}
