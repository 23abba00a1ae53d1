/*
 * Builds a game item instance from a BaseProps template and carries its per-item state. The Props
 * constructor copies the template's fields and gives the item a new id. It then either parses
 * enchant levels and rates out of strSecParm, or rolls equipment attributes from AttrValueRange
 * pools. Attr pairs an attribute type with a value and turns it into display text.
 * StrengthenSuccessRate computes strengthen chances that drop from a configured level onward.
 */
using UnityEngine;
using ComponentEngine.Framework;
using System.Collections.Generic;
using ComponentEngine;

public class Props : BaseItem , System.IComparable
{
    #region enum
    /// <summary>
    /// 金色品质
    /// </summary>
	public const int QUALITY_GOLD = 2;
    /// <summary>
    /// 白色品质
    /// </summary>
    public const int QUALITY_WHITE = 0;
    /// <summary>
    /// 蓝色品质
    /// </summary>
    public const int QUALITY_BLUE = 1;
    /// <summary>
    /// 紫色品质
    /// </summary>
    public const int QUALITY_PINK = 3;
    #endregion
    #region delegate
    /// <summary>
    /// Receives the new lock state every time Lock is assigned.
    /// </summary>
    public delegate void OnLockValueChange(bool ok);

    public OnLockValueChange onLockValueChange;
    #endregion
    // 唯一ID
    public int iId;
    /// <summary>
    /// 模板ID
    /// </summary>
    public int iTempleteId;
    // ID生成器
    static int RealId = 100001;
    /// <summary>
    /// 当前堆叠数量
    /// </summary>
    public int iCurrStack;
    /// <summary>
    /// 锁定物品
    /// </summary>
    bool isLock = false;
    /// <summary>
    /// Every assignment raises onLockValueChange, even when the value does not change.
    /// </summary>
    public bool Lock
    {
        get
        {
            return isLock;
        }
        set
        {
            isLock = value;
            // Assigning Lock with no subscriber just stores the value.
            if (onLockValueChange != null)
            {
                onLockValueChange(isLock);
            }
        }
    }
	/// <summary>
	/// 名称
	/// </summary>
    public string strName;
    public string strIcon;
    public string strModel;
    /// <summary>
    /// 品质
    /// </summary>
    private short iQuality;
    /// <summary>
    /// The setter clamps into the index range of CommonTexture.QualityIcon, so Quality can be used
    /// directly as an index into that array.
    /// </summary>
    public short Quality
    {
        get
        {
            return iQuality;
        }
        set
        {
            iQuality = (short)Mathf.Clamp(value, QUALITY_WHITE, CommonTexture.QualityIcon.Length - 1);
        }
    }
	/// <summary>
	/// 是否是新装备
	/// </summary>
	public bool isNewHarvest;
    public bool hadEquipment;

    public bool isNew = false;
    public short iLevel;
	public string strEvent;
	public string strDes;

    public int iChapter;

    public int iMode;

    /// <summary>
    /// Packs iChapter into the high 32 bits and adds iMode. For example, chapter 3 and mode 2 give
    /// 3·2³² + 2 = 12884901890. The constructor passes this value as the key to
    /// PropsManager.GetChapterAssistAttr.
    /// </summary>
    public long iChapterRefid = 0;

    /// <summary>
    /// 物品类型
    /// </summary>
	public EPropType iBigType;
	public int iSmallType;
	/// <summary>
	/// 物品最大堆叠数
	/// </summary>
    public int iMaxStack;
    public Texture2D icon;


    //----------------------------------------------
    
    /// <summary>
    /// 出售类型
    /// </summary>
    public EComsumeType sellType;
    /// <summary>
    /// Holds the sell value XORed with RandomValue; only the SellValue property reads or writes it.
    /// </summary>
    private int iSellValue;
    public int SellValue
    {
        get
        {
            // XOR applied twice with the same key gives back the original value, so a value
            // assigned through the setter reads back unchanged.
            return iSellValue ^ RandomValue;
        }
        set
        {
            iSellValue = value ^ RandomValue;
        }
    }
    
    

    int iStrengthenLevel;
    public int StrengthenLevel
    {
        get
        {
            return iStrengthenLevel;
        }
        set
        {
            iStrengthenLevel = value;
        }
    }

	/// <summary>
	/// 主属性
	/// </summary>
	public Attr[] mainAttr;
	/// <summary>
	/// 副属性
	/// </summary>
    public Attr[] assistAttr;
    /// <summary>
    /// 附魔属性
    /// </summary>
    public Attr enchantAttr;
    /// <summary>
    /// 附魔描述
    /// </summary>
    public string[] enchantDes;
    /// <summary>
    /// 附魔属性列表
    /// </summary>
    public EnumAttrType[] enchantList;
    /// <summary>
    /// 附魔显示几率
    /// </summary>
    public int[] enchantShowRate;
    /// <summary>
    /// 附魔几率
    /// </summary>
    public int[] enchantRealRate;
    /// <summary>
    /// 附魔等级
    /// </summary>
    public int[] enchantLevel;
    /// <summary>
    /// 是否可以强化
    /// </summary>
    public bool canStrengthen = false;
    
    /// <summary>
    /// 强化消耗类型
    /// </summary>
    public EComsumeType strengthenComsumeType;
    /// <summary>
    /// 强化消耗数值
    /// </summary>
    public int iStrengthenComsumeValue;
    /// <summary>
    /// 洗练次数
    /// </summary>
    public int iRemouldTime;
	/// <summary>
	/// 洗练消耗类型
	/// </summary>
    public EComsumeType remouldComsumeType;
	/// <summary>
	/// 洗练消耗值
	/// </summary>
    public int iRemouldComsumeValue;
    /// <summary>
    /// 是否需要洗练
    /// </summary>
    public bool canRemould = false;
    /// <summary>
    /// 强化成功率上升不出现橙色参数
    /// </summary>
    public int iFirParm;
    public string strSecParm;

	/// <summary>
	/// -1 means no assist attribute index is set.
	/// </summary>
	public int iRemouldAssistAttrIndex = -1;


	/// <summary>
	/// Per-instance XOR key for SellValue, drawn once in the constructor and never changed.
	/// </summary>
	private int RandomValue;


	public Props(BaseProps base_prop,int num = 1, bool record = false)
	{
        // RealId is a static counter shared by every Props instance and is pre-incremented, so the
        // first item gets 100002. Each later construction gets the next number.
        iId = ++RealId;
        // This must run before any SellValue assignment, because the setter uses RandomValue as
        // its XOR key.
        RandomValue = Random.Range(1, int.MaxValue);
        SellValue = 0;

        iTempleteId = base_prop.iTempleteId;


        strName = base_prop.strName;
        strIcon = base_prop.strIcon;
        strModel = base_prop.strModel;
        // Goes through the Quality setter, so the template's quality is clamped.
        Quality = base_prop.iQuality;
        iLevel = base_prop.iLevel;
        strEvent = base_prop.strEvent;
        strDes = base_prop.strDes;

        iChapter = base_prop.iChapter;
        iMode = base_prop.iMode;

		iBigType = base_prop.iBigType;
        iSmallType = base_prop.iSmallType;
        iMaxStack = base_prop.iMaxStack;
        // The stack count is stored as given and is not compared with iMaxStack here.
        iCurrStack = num;

        sellType = base_prop.sellType;
        SellValue = base_prop.iSellValue;

        iFirParm = base_prop.iFirParm;
        strSecParm = base_prop.strSecParm;


        iChapterRefid = (((long)iChapter << 32)+iMode);

        switch (iBigType)
        {
            case EPropType.EEnchant:
                // The enchant arrays are all sized from the template's necessaryAssistAttr, so
                // index i describes enchantList[i] in each of them.
                enchantList = base_prop.necessaryAssistAttr;
                enchantDes = new string[enchantList.Length];
                enchantShowRate = new int[enchantList.Length];
                enchantRealRate = new int[enchantList.Length];
                enchantLevel = new int[enchantList.Length];

                // strSecParm holds one "level,showRate[,realRate]" entry per enchant attribute,
                // separated by '|'. Extra entries are ignored. Missing ones leave that slot at
                // level 0, rate 0 and a null description.
                string[] strrates = strSecParm.Split(new char[] { '|' });
                string[] temp = null;
                for (int i = 0; i < enchantShowRate.Length; i++)
                {
                    if (i >= strrates.Length)
                    {
                        break;
                    }
                    temp = strrates[i].Split(new char[] { ',' });
                    if (temp == null) continue;
                    // Example: the entry "3,155" gives level 3 with show rate 155 and real rate
                    // 155, while "3,155,90" gives a real rate of 90. Each entry needs at least two
                    // comma-separated numbers.
                    enchantLevel[i] = int.Parse(temp[0]);
                    enchantShowRate[i] = int.Parse(temp[1]);
                    enchantRealRate[i] = enchantShowRate[i];
                    if (temp.Length > 2)
                    {
                        enchantRealRate[i] = int.Parse(temp[2]);
                    }

                    // Rates are stored in tenths of a percent, so a show rate of 155 is displayed
                    // as 15.5%.
                    enchantDes[i] = string.Format(S._("【附魔】{0} Lv{1} {2}%"), Attr.AttrName(enchantList[i]), enchantLevel[i], enchantShowRate[i] * 0.1f);
                }
                break;

            case EPropType.Equipment:
                // When record is true, no attributes are rolled, and mainAttr and assistAttr stay
                // null.
                if (record)
                { }
                else
                {
                    List<Attr> attrlist = new List<Attr>();
                    if (base_prop.mainAttr != null)
                    {
                        AttrValueRange attr_value_range;
                        for (int i = 0; i < base_prop.mainAttr.Length; i++)
                        {
                            // Each template main-attribute entry is looked up in propsManager, and
                            // a value is rolled inside the returned range.
                            attr_value_range = Control.propsManager.GetMainAttr(base_prop.mainAttr[i]);
                            attrlist.Add(new Attr(attr_value_range.Type, attr_value_range.RandomValue));
                        }
                        mainAttr = attrlist.ToArray();
                    }

                    attrlist.Clear();
                    // The chapter's pool of assist attribute ranges. Entries are removed from this
                    // list as they are used, so one pool entry is never picked twice.
                    List<AttrValueRange> listAttr = PropsManager.GetChapterAssistAttr(iChapterRefid);


                    EnumAttrType assistType;
                    if (base_prop.necessaryAssistAttr != null)
                    {
                        for (int j = 0; j < base_prop.necessaryAssistAttr.Length; j++)
                        {
                            assistType = base_prop.necessaryAssistAttr[j];

                            // Each required type takes the first matching pool entry. A required
                            // type with no match in the pool adds nothing.
                            for (int i = 0; i < listAttr.Count; i++)
                            {
                                if (listAttr[i].Type == assistType)
                                {
                                    attrlist.Add(new Attr(assistType, listAttr[i].RandomValue));
                                    listAttr.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                    }
                    int random = 0;
                    if (base_prop.iRandomAssistAttrCount > 0)
                    {
                        // Random picks come from what is left after the required attributes were
                        // taken. Unity's integer Random.Range excludes its upper bound, so random
                        // is always a valid index while the list is non-empty.
                        for (int i = 0; i < base_prop.iRandomAssistAttrCount; i++)
                        {
                            random = Random.Range(0, listAttr.Count);
                            attrlist.Add(new Attr(listAttr[random].Type, listAttr[random].RandomValue));
                            listAttr.RemoveAt(random);
                        }
                    }

                    // Required attributes come first in assistAttr, in template order, followed by
                    // the random ones.
                    assistAttr = attrlist.ToArray();


                    listAttr.Clear();
                    listAttr = null;
                }
                break;

        }
	}

    /// <summary>
    /// Orders items by iBigType first. Equipment of the same type is then ordered by iSmallType and
    /// then by iTempleteId, while other types go straight to iTempleteId.
    /// </summary>
    public int CompareTo(object obj)
    {
        Props p = obj as Props;
        if (p.iBigType == iBigType)
        {
            if (p.iBigType == EPropType.Equipment)
            {
                if (p.iSmallType == iSmallType)
                {
                    return iTempleteId.CompareTo(p.iTempleteId);
                }
                else
                {
                    return iSmallType.CompareTo(p.iSmallType);
                }
            }
            else
            {
                return iTempleteId.CompareTo(p.iTempleteId);
            }
        }
        else
        {
            return iBigType.CompareTo(p.iBigType);
        }
    }
}

public class Attr
{
    public EnumAttrType Type;
    public int iValue;
    public Attr(EnumAttrType type, int value)
    {
        Type = type;
        iValue = value;
    }
	
	/// <summary>
	/// Indexed by iValue when the attribute is fAttackInterval, so for that type 0, 1 and 2 name
	/// the three speed steps.
	/// </summary>
	public static string[] StringAttackInter = new string[]{S._("慢速"),S._("中速"),S._("快速")};

    /// <summary>
    /// The format takes the attribute name as {0} and the value as {1}. The attack-interval case
    /// ignores the format and returns only the speed word.
    /// </summary>
    public string ToString(string format = "{0}:{1}")
    {
        switch(Type)
        {
            case EnumAttrType.fAttackInterval:
                return string.Format("{0}", StringAttackInter[iValue]);
            case EnumAttrType.iCrit:
            case EnumAttrType.iDodge:
                // Crit and dodge are stored in tenths and truncated for display; for example, 155
                // is shown as 15.
                return string.Format(format, AttrName(Type), (int)(iValue * 0.1f));
				
            default:
                return string.Format(format, AttrName(Type), iValue);
        }
    }
    /// <summary>
    /// Maps an attribute type to its localized display name, and returns an empty string for any
    /// type not listed.
    /// </summary>
    public static string AttrName(EnumAttrType type)
    {
        switch (type)
        {

            ///////////////////////角色属性//////////////////////////////////////
            case EnumAttrType.iExtraExp:
                return S._("额外经验");
            case EnumAttrType.iExtraGold:
                return S._("额外黄金");
            case EnumAttrType.iLucky:
                return S._("幸运值");
            case EnumAttrType.iAttack:
            case EnumAttrType.iAssistAttack:
                return S._("攻击力");
            case EnumAttrType.iMaxHp:
                return S._("最大生命");
            case EnumAttrType.iMaxEnergy:
                return S._("最大魔法");
            case EnumAttrType.iMaxAttack:
            case EnumAttrType.iAssistMinAttack:
                return S._("最大攻击");
            case EnumAttrType.iMinAttack:
            case EnumAttrType.iAssistMaxAttack:
                return S._("最小攻击");
            case EnumAttrType.iDefense:
            case EnumAttrType.iAssistDefense:
                return S._("防御");
            case EnumAttrType.iPenetrate:
                return S._("穿透");
            case EnumAttrType.iCrit:
                return S._("暴击");
            case EnumAttrType.iMagic:
                return S._("魔力");
            case EnumAttrType.iDodge:
                return S._("闪避");
            case EnumAttrType.fRecoveryHp:
                return S._("生命恢复");
            case EnumAttrType.fRecEnergy:
                return S._("魔法恢复");
            case EnumAttrType.fMoveSpeed:
                return S._("速度");
            case EnumAttrType.fAttackInterval:
                return S._("攻速");
            case EnumAttrType.fCritHurtRate:
                return S._("暴击伤害");
            case EnumAttrType.iMitigationRating://部分免伤系数
                return S._("减免系数");
            case EnumAttrType.iMetallicityAttack:
                return S._("金系攻击");
            case EnumAttrType.iFireAttack:
                return S._("火系攻击");
            case EnumAttrType.iAirresAttack:
                return S._("水系攻击");
            case EnumAttrType.iWoodAttack:
                return S._("木系攻击");
            case EnumAttrType.iSoilAttack:
                return S._("土系攻击");
            case EnumAttrType.iMetallicityDefense:
                return S._("金系防御");
            case EnumAttrType.iFireDefense:
                return S._("火系防御");
            case EnumAttrType.iAirresDefense:
                return S._("水系防御");
            case EnumAttrType.iWoodDefense:
                return S._("木系防御");
            case EnumAttrType.iSoilDefense:
                return S._("土系防御");
            default:
                return string.Empty;
        }
    }
}

public class AttrValueRange
{
    public ComponentEngine.EnumAttrType Type;
    public int iMinValue;
    public int iMaxValue;

    public int RandomValue
    {
        get
        {
			switch (Type) {
			 case EnumAttrType.iCrit:
                 case EnumAttrType.iDodge:
				case EnumAttrType.fMoveSpeed:
				case EnumAttrType.fCritHurtRate:
					// These types roll only multiples of 10. For example, a minimum of 25 and a
					// maximum of 87 call Random.Range(2, 9), which gives 2 to 8 and so 20 to 80.
					// Both bounds are divided by 10 with integer division before the roll.
					return Random.Range (iMinValue / 10, iMaxValue / 10+1) * 10;
                default:
                // The upper bound gets +1 because Unity's integer Random.Range excludes its
                // maximum, which makes iMaxValue itself possible.
                return Random.Range(iMinValue, iMaxValue+1);
			}
        }
    }
    /// <summary>
    /// Returns a new instance with the same type and bounds, so callers can change the copy without
    /// touching target.
    /// </summary>
    public static AttrValueRange Clone(AttrValueRange target)
    {
        return new AttrValueRange()
        {
            Type = target.Type,
            iMinValue = target.iMinValue,
            iMaxValue = target.iMaxValue
        };
    }
}

public class StrengthenSuccessRate
{
    public int iMainChapter;
    public int iAdditionChapter;
    public int iInitRealRate;
    public int iInitShowRate;
    public int iBeginRedLevel;
    public int iRedRealRate;
    public int iRedShowRate;

    /// <summary>
    /// From level iBeginRedLevel − 1 onward, the rate drops by iRedRealRate per level and never
    /// goes below 0. For example, with begin 5, an initial rate of 80 and a step of 10: level 3
    /// gives 80, level 4 gives 70, and level 5 gives 60.
    /// </summary>
    public int RealRate(int level)
    {
        if (level+1 >= iBeginRedLevel)
        {
            return Mathf.Max(0, iInitRealRate - (level+2-iBeginRedLevel) * iRedRealRate);
        }
        return iInitRealRate;
    }
    /// <summary>
    /// Uses the same curve as RealRate, but with the displayed initial rate and step, so the shown
    /// and real chances can differ.
    /// </summary>
    public int ShowRate(int level)
    {
        if (level+1 >= iBeginRedLevel)
        {
            return Mathf.Max(0, iInitShowRate - (level+2 - iBeginRedLevel) * iRedShowRate);
        }
        return iInitShowRate;
    }
}
