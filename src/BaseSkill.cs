using ComponentEngine;

/// <summary>
/// 技能模板: one row of the skill table (ti_jineng.dat).
/// </summary>
public class BaseSkill
{
    public int iId;
    public string strName;
    public string strIcon;
    /// <summary>1 = passive: it only raises an attribute and has no button.</summary>
    public int bigType;
    /// <summary>Passed on as the skill's type (SkillData.skillType); 2 is the normal attack.</summary>
    public int smallType;
    public int iCostEnergy;
    public float fColdTime;
    /// <summary>A passive skill's attribute, how it counts and its value.</summary>
    public EnumAttrType affectAttr;
    public EAffectType affectFlag;
    public int iAffectValue;
}
