/// <summary>
/// 陷阱: a trap of the trap table (ti_xianjing.dat): its model, the attack it does and the skills
/// its AI uses on whoever comes near.
/// </summary>
public class Trap
{
    public int iId;
    public string strName;
    public string strModel;
    public int iMinAttack;
    public int iMaxAttack;
    public int[] skills;
}
