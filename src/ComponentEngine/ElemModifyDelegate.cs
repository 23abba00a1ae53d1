namespace ComponentEngine
{
    /// <summary>
    /// An effect element was put on (add true) or taken off a unit's CombatPartComponent.
    /// </summary>
    public delegate void ElemModifyDelegate(ElemImplement elem, bool add);
}
