namespace ComponentEngine
{
    /// <summary>
    /// An action of a skill has ended; next is the action that follows it, or null.
    /// </summary>
    public delegate void PlayActionEndDelegate(ActionHelper current, ActionHelper next);
}
