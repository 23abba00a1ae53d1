using ComponentEngine;

/// <summary>
/// 物品模板: one row of the props table (ti_daoju.dat); Props copies it when an item is made.
/// </summary>
public class BaseProps
{
    public int iTempleteId;
    public string strName;
    public string strIcon;
    public string strModel;
    public string strEvent;
    public string strDes;
    public short iQuality;
    public short iLevel;
    public int iChapter;
    public int iMode;
    public EPropType iBigType;
    public int iSmallType;
    public int iMaxStack;
    public EComsumeType sellType;
    public int iSellValue;
    /// <summary>Weapon: its skill; sundries: the effect value; enchant material: its energy cost.</summary>
    public int iFirParm;
    /// <summary>Enchant material: "level,showRate[,realRate]|…", one entry per necessaryAssistAttr.</summary>
    public string strSecParm;
    /// <summary>Equipment: assist attributes always rolled; enchant material: the attributes it can give.</summary>
    public EnumAttrType[] necessaryAssistAttr;
    /// <summary>Ids of the main attribute ranges (ti_shuxing.dat).</summary>
    public int[] mainAttr;
    public int iRandomAssistAttrCount;
}
