using ComponentEngine;

/// <summary>
/// 附魔效果: one attribute and level the enchant materials in the slots can give, with the summed
/// rates of every material that offers it (tenths of a percent).
/// </summary>
public class EnchantAffect
{
    public EnumAttrType Type;
    public int iLevel;
    public int iShowRate;
    public int iRealRate;

    /// <summary>
    /// The attribute value an enchant of this level gives.
    /// </summary>
    public int Value
    {
        get { return iLevel * PropsManager.ENCHANT_VALUE_PER_LEVEL; }
    }

    public override string ToString()
    {
        return string.Format(S._("{0} Lv{1}"), Attr.AttrName(Type), iLevel);
    }
}
