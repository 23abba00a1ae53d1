namespace ComponentEngine
{
    /// <summary>
    /// A skill cast has begun (ActionComponent.OnPlaySkill, FightManager.OnPlaySkill).
    /// </summary>
    public delegate void PlaySkillDelegate(SkillHelper skill_helper);
}
