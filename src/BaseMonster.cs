/// <summary>
/// 怪物模板: one row of the monster table (ti_guaiwu.dat).
/// </summary>
public class BaseMonster
{
    public int iId;
    public string strName;
    public string strIcon;
    public string strModel;
    /// <summary>Kind of monster (3 = boss).</summary>
    public byte bSmallType;
    public int iLevel;
    public int iMaxHp;
    public int iMaxEnergy;
    public int iMinAttack;
    public int iMaxAttack;
    public int iDefense;
    public int fAttackInterval;
    public int fMoveSpeed;
    public float fSize;
    public float fAlertRange;
    public int[] skills;
    public int iDropGold;
    public int iDropExp;
    /// <summary>Props it may drop: {templateId, count, rate per mille} each.</summary>
    public int[][] dropProps;
}
