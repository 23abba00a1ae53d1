/// <summary>
/// 符文: a rune found in dungeons (a row of ti_fuwen.dat).
/// </summary>
public class Rune
{
    public int iId;
    public string strName;
    public string strBgIcon;
    public string strIcon;
}
