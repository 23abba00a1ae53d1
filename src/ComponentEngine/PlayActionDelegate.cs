namespace ComponentEngine
{
    /// <summary>
    /// An action of a skill has started; target is the unit it aims at, or null.
    /// </summary>
    public delegate void PlayActionDelegate(ActionHelper action_helper, DomeUnitCore target);
}
