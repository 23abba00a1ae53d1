namespace ComponentEngine
{
    /// <summary>
    /// The game's crit formula: the chance, in thousandths, that attacker's hit on target is a
    /// critical hit.
    /// </summary>
    public delegate int CalcCritRate(CombatPartComponent attacker, CombatPartComponent target);
}
