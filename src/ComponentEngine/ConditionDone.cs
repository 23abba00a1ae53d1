namespace ComponentEngine
{
    /// <summary>
    /// Called when a dungeon condition is met; condition is the one that finished.
    /// </summary>
    public delegate void ConditionDone(BaseCondition condition);
}
