/// <summary>
/// 玩家技能: a skill the player has, at a position of the skill bar (0 is the weapon's skill).
/// </summary>
public class SkillItem
{
    public int iId;
    public string strIcon;
    public int bigType;
    public int smallType;
    /// <summary>Energy a cast costs.</summary>
    public int Comsume;
    public float fColdTime;

    public SkillItem(int skillId, byte pos)
    {
        iId = skillId;
        BaseSkill b = Control.skillManager.GetBaseSkill(skillId);
        if (b != null)
        {
            strIcon = b.strIcon;
            bigType = b.bigType;
            smallType = b.smallType;
            Comsume = b.iCostEnergy;
            fColdTime = b.fColdTime;
        }
    }
}
