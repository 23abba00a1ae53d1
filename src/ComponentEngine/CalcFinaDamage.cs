namespace ComponentEngine
{
    /// <summary>
    /// The game's final damage formula: what is left of damage after target's defence, element
    /// defences and weakness against attacker, for a skill of skill_type.
    /// </summary>
    public delegate int CalcFinaDamage(CombatPartComponent attacker, CombatPartComponent target, int damage, int skill_type);
}
