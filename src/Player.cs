/*
 * Holds a player's level, experience and combat attributes, and loads starting items, equipment
 * and chapter states from config strings split on '|' and ','. Most numeric properties keep their
 * backing fields masked by a per-instance random key drawn in the constructor, either XORed or
 * added, and undo that on read, so only the properties expose plain values. InitPropData and
 * InitChapterState parse strings into dictionaries that CreateInitProps and CreateChapterState
 * later hand to PropsManager or the chapter manager, so the Init methods must run first for
 * anything to be granted. GetAttr and SetAttr route an attribute enum to the matching property,
 * and the small classes below are data holders.
 */
using System;
using System.Collections.Generic;
using ComponentEngine;
using AssetEngine;
using UnityEngine;

/// <summary>
/// 玩家类
/// </summary>
public class Player
{
    /// <summary>
    /// RandomIntValue is assigned before any masked property, and every later assignment goes
    /// through a setter, so each backing field starts out holding zero already combined with the
    /// key.
    /// </summary>
    public Player()
    {
        iActorId = 60000001;
        // The int overload of Random.Range excludes its maximum, so the key lies in 1 to
        // int.MaxValue - 1. It must be set before the masked setters below run, because a value
        // encoded under one key decodes wrongly under another.
        RandomIntValue = UnityEngine.Random.Range(1, int.MaxValue);
        Level = 1;
        CurExperience = 0;
        UpdateExperience = 0;
               
        //属性初始化
        MaxHP = 0; MaxEnergy = 0; MinAttack = 0;
        MaxAttack = 0; Defense = 0; Magic = 0; Crit = 0;
        Dodge = 0; RecoveryHP = 0; RecoveryEnergy = 0; ExtraGold = 0;
        ExtraExp = 0; Penetrate = 0; Lucky = 0; CritHurtRate = 0; MoveSpeed = 0;
        MitigationRating = 0;
        MetallicityAttack = 0; FireAttack = 0; AirresAttack = 0;
        WoodAttack = 0; SoilAttack = 0; MetallicityDefense = 0; FireDefense = 0;
        AirresDefense = 0; WoodDefense = 0; SoilDefense = 0;

        // These collections exist from construction on, so later methods index or iterate them
        // without null checks; hadSkills starts empty.
        elements = new Dictionary<string, CharacterElement>();
        hadSkills = new List<SkillItem>();
        initChapterStae = new Dictionary<long, int>();
        currRune = new Dictionary<int, int>();
    }
    #region 经验
    private int iCurExperience;//当前经验
    /// <summary>	 
    /// 玩家当前经验
    /// </summary>
    public int CurExperience
    {
        // XOR with the same key restores the value: with key 5, setting 100 stores 97, and reading
        // computes 97 ^ 5 = 100.
        get { return iCurExperience ^ RandomIntValue; }
        set { iCurExperience = value ^ RandomIntValue; }
    }
    private int iUpdateExperience;//升级经验
    /// <summary>	 
    /// 玩家该等级升级需要的经验
    /// </summary>
    public int UpdateExperience
    {
        get { return iUpdateExperience ^ RandomIntValue; }
        set { iUpdateExperience = value ^ RandomIntValue; }
    }
    #endregion

    #region 装备总分
    /// <summary>
    /// Unlike most numeric fields, the equipment score is stored as is, without the key.
    /// </summary>
    private int iEuqipTotalScore;
    public int EuqipTotalScore
    {
        get { return iEuqipTotalScore; }
        set { iEuqipTotalScore = value; }
    }
    #endregion

    #region 等级
    private int iLevel;
    public int Level { get { return iLevel ^ RandomIntValue; } set { iLevel = value ^ RandomIntValue; } }
    #endregion

    #region 公共属性
    public int iActorId;
    public const int SKILL_COUNT = 5;
    public string strPhoto = string.Empty;//小头像
    public string strName;
    public string strBaseModel;//基本模型
    public string strOrigionHead, strOrigionCloth, strOrigionWeapon;//初始时的头，身体，武器
    public int iOrigionSkill;//初始技能
    public float fScale;//初始缩放
    #endregion

    #region 角色属性
    /// <summary>
    /// 初始化属性
    /// </summary>
    private Dictionary<int, int> initProps;
    /// <summary>
    /// 初始化装备
    /// </summary>
    public string strInitEquip;
    private List<int> strInitScene;
    /// <summary>
    /// The per-instance key shared by every masked property; changing it after values are set would
    /// make all of them read back wrong.
    /// </summary>
    private int RandomIntValue;

    #region 角色属性  混淆
    private int iMaxHP;
    private int iMaxEnergy;
    private int fRecoveryHp;
    private int fRecoveryEnergy;
    private int iMinAttack;
    private int iMaxAttack;
    private int iDefense;
    private int iMagic;
    private int iAttackInterval;
    private int fMoveSpeed;
    private int iPenetrate;
    private int iDodge;
    private int iCrit;
    private int fCritHurtRate;
    private int iMitigationRating;

    private int iMetallicityAttack;         //金系攻
    private int iFireAttack;                //火系攻
    private int iAirresAttack;              //气系攻
    private int iWoodAttack;                //木系攻
    private int iSoilAttack;                //土系攻
    private int iMetallicityDefense;        //金系防
    private int iFireDefense;               //火系防
    private int iAirresDefense;             //气系防
    private int iWoodDefense;               //木系防
    private int iSoilDefense;               //土系防
    private int iWeakness;
    private int fWeaknessRate;
    //额外奖励
    private int iExtraGold;
    private int iExtraExp;
    private int iLucky;
    
    public int MaxHP
    {
        get { return iMaxHP ^ RandomIntValue; }
        set { iMaxHP = value ^ RandomIntValue; }
    }
    public int MaxEnergy
    {
        // Additive masking; overflow wraps in C#'s default unchecked context, and the subtraction
        // wraps back. With key 2147483000, setting 1000 stores -2147483296, and reading gives
        // -2147483296 - 2147483000, which wraps to 1000.
        get { return iMaxEnergy - RandomIntValue; }
        set { iMaxEnergy = value + RandomIntValue; }
    }
    public int RecoveryHP
    {
        get { return fRecoveryHp - RandomIntValue; }
        set { fRecoveryHp = value + RandomIntValue; }
    }
    public int RecoveryEnergy
    {
        get { return fRecoveryEnergy - RandomIntValue; }
        set { fRecoveryEnergy = value + RandomIntValue; }
    }
    public int MinAttack
    {
        get { return iMinAttack ^ RandomIntValue; }
        set { iMinAttack = value ^ RandomIntValue; }
    }
    public int MaxAttack
    {
        get { return iMaxAttack ^ RandomIntValue; }
        set { iMaxAttack = value ^ RandomIntValue; }
    }
    public int Defense
    {
        get { return iDefense - RandomIntValue; }
        set { iDefense = value + RandomIntValue; }
    }
    public int Magic
    {
        get { return iMagic ^ RandomIntValue; }
        set { iMagic = value ^ RandomIntValue; }
    }
    public int AttackInterval
    {
        get { return iAttackInterval - RandomIntValue; }
        set { iAttackInterval = value + RandomIntValue; }
    }
    public int MoveSpeed
    {
        get { return fMoveSpeed - RandomIntValue; }
        set { fMoveSpeed = value + RandomIntValue; }
    }
    public int Penetrate 
    {
        get { return iPenetrate - RandomIntValue; }
        set { iPenetrate = value + RandomIntValue; } 
    }
    public int Dodge
    {
        get { return iDodge - RandomIntValue; }
        set { iDodge = value + RandomIntValue; }
    }
    public int Crit 
    {
        get { return iCrit - RandomIntValue; }
        set { iCrit = value + RandomIntValue; } 
    }
    public int CritHurtRate
    {
        get { return fCritHurtRate - RandomIntValue; }
        set { fCritHurtRate = value + RandomIntValue; }
    }
    public int MitigationRating
    {
        get { return iMitigationRating - RandomIntValue; }
        set { iMitigationRating = value + RandomIntValue; }
    }
    public int MetallicityAttack
    {
        get { return iMetallicityAttack - RandomIntValue; }
        set { iMetallicityAttack = value + RandomIntValue; }
    }
    public int FireAttack
    {
        get { return iFireAttack - RandomIntValue; }
        set { iFireAttack = value + RandomIntValue; }
    }
    public int AirresAttack
    {
        get { return iAirresAttack - RandomIntValue; }
        set { iAirresAttack = value + RandomIntValue; }
    }
    public int WoodAttack
    {
        get { return iWoodAttack - RandomIntValue; }
        set { iWoodAttack = value + RandomIntValue; }
    }
    public int SoilAttack
    {
        get { return iSoilAttack - RandomIntValue; }
        set { iSoilAttack = value + RandomIntValue; }
    }
    public int MetallicityDefense
    {
        get { return iMetallicityDefense - RandomIntValue; }
        set { iMetallicityDefense = value + RandomIntValue; }
    }
    public int FireDefense
    {
        get { return iFireDefense - RandomIntValue; }
        set { iFireDefense = value + RandomIntValue; }
    }
    public int AirresDefense
    {
        get { return iAirresDefense - RandomIntValue; }
        set { iAirresDefense = value + RandomIntValue; }
    }
    public int WoodDefense
    {
        get { return iWoodDefense - RandomIntValue; }
        set { iWoodDefense = value + RandomIntValue; }
    }
    public int SoilDefense
    {
        get { return iSoilDefense - RandomIntValue; }
        set { iSoilDefense = value + RandomIntValue; }
    }
    /// <summary>
    /// These one-line properties use the same additive key as the ones above, so the same
    /// wraparound round trip holds.
    /// </summary>
    public int Weakness { get { return iWeakness - RandomIntValue; } set { iWeakness = value + RandomIntValue; } }
    public int WeaknessRate { get { return fWeaknessRate - RandomIntValue; } set { fWeaknessRate = value + RandomIntValue; } }
    public int ExtraGold { get { return iExtraGold - RandomIntValue; } set { iExtraGold = value + RandomIntValue; } }
    public int ExtraExp { get { return iExtraExp - RandomIntValue; } set { iExtraExp = value + RandomIntValue; } }
    public int Lucky { get { return iLucky - RandomIntValue; } set { iLucky = value + RandomIntValue; } }    
    #endregion
        
    public Dictionary<string, CharacterElement> elements;
    /// <summary>
    /// 角色初始道具
    /// </summary>
    public void CreateInitProps()
    {
        // Saved prop data is cleared first, and this runs even when initProps is null, leaving
        // nothing granted.
        PropsManager.DelSaveData();
        if (initProps != null)
        {
            // Amounts here are already summed per id by InitPropData, so each id is granted once.
            foreach (KeyValuePair<int, int> item in initProps)
            {
                PropsManager.HandleGetProps(item.Key, item.Value, false, S._("初始化"));
            }
        }
    }
    /// <summary>
    /// 角色初始装备
    /// </summary>
    public void CreateInitEquipment(ref Props[] currEquipment)
    {
        if (strInitEquip != null)
        {
            // Entries look like "id" or "id,strengthenLevel"; for example "101,3|205" creates item
            // 101 at strengthen level 3 and item 205 with its default level.
            string[] _Value = strInitEquip.Split('|');
            if (_Value == null || _Value.Length < 1)
                return;
            int _ID = 0;
            string[] _Substring;
            for (int i = 0; i < _Value.Length; i++)
            {
                _Substring = _Value[i].Split(',');
                // Any parse, creation or indexing failure abandons only the current entry; steps
                // it already completed, such as filling the slot or changing elements, stay in
                // effect, and the loop moves on.
                try
                {
                    _ID = int.Parse(_Substring[0]);
                    // Each entry creates exactly one item, which is then flagged as equipped.
                    Props _Equipment = PropsManager.CreateProps(_ID, 1,false);
                    _Equipment.hadEquipment = true;
                    //如果装备有强化等级
                    if (_Substring.Length > 1)
                        _Equipment.StrengthenLevel = int.Parse(_Substring[1]);
                    // The item's small type doubles as its slot index in currEquipment, so a type
                    // outside the array's bounds throws and the entry is skipped by the catch.
                    currEquipment[_Equipment.iSmallType] = _Equipment;
                    switch ((EEquipmentType)_Equipment.iSmallType)
                    {                        
                        case EEquipmentType.EWeapon:    //武器
                        case EEquipmentType.EHeadwear:  //头盔
                        case EEquipmentType.EClothes:   //衣服
                            // Only weapon, headwear and clothes change the character's visual
                            // elements; other types just occupy their slot.
                            CharacterDownloader.ModifyCharacterElement(ref elements, _Equipment.strModel, Color.white, string.Empty);
                            if (_Equipment.iSmallType == (int)EEquipmentType.EWeapon)
                            {
                                // Precondition: hadSkills must already hold an element at index 0.
                                // On an empty list the indexer throws, the catch swallows it, and
                                // the weapon stays equipped without its skill.
                                hadSkills[0] = new SkillItem(_Equipment.iFirParm, (byte)0);
                            }
                            break;                        
                    }                    
                }
                catch (Exception)
                {

                }
            }
        }
    }
    /// <summary>
    /// 初始化状态
    /// </summary>
    public Dictionary<long, int> initChapterStae;    
    public void CreateChapterState()
    {
        // initChapterStae is never null after construction, so an empty dictionary simply changes
        // nothing.
        if (initChapterStae.Count > 0)
        {
            foreach (KeyValuePair<long, int> item in initChapterStae)
            {
                // The combined chapter and sub id key built by InitChapterState is forwarded
                // unchanged; the stored int is cast back to a chapter state.
                Control.chapterManager.ModifyChapterState(item.Key, (EChapterState)item.Value);
            }
        }
    }
    /// <summary>
    /// 上场符文
    /// </summary>
    public Dictionary<int, int> currRune;

    /// <summary>
    /// 初始化属性
    /// </summary>
    /// <param name="prop"></param>
    public void InitPropData(string prop)
    {
        // prop must not be null, because Split is called on it outside the try and that failure is
        // not caught.
        string[] _PropData = prop.Split('|');
        if (_PropData == null)
            return;
        // Each call replaces any earlier dictionary, so only the latest string's props will be
        // granted.
        initProps = new Dictionary<int, int>();
        for (int i = 0; i < _PropData.Length; i++)
        {
            string[] _Data = _PropData[i].Split(',');
            if (_Data == null)
                continue;
            try
            {
                int _Key = int.Parse(_Data[0]);
                // An entry without an amount throws when indexed and is skipped by the catch;
                // "1001,5|1001,2|1002" yields {1001: 7}.
                int _Amount = int.Parse(_Data[1]);
                if (initProps.ContainsKey(_Key))
                {
                    // Repeated ids accumulate rather than overwrite.
                    initProps[_Key] += _Amount;
                }
                else
                {
                    initProps.Add(_Key, _Amount);
                }
            }
            catch (System.Exception)
            {

            }
        }
    }    
    /// <summary>
    /// 初始化状态
    /// </summary>
    /// <param name="chapter"></param>
    public void InitChapterState(string chapter)
    {
        string[] _ChapterData = chapter.Split('|');
        if (_ChapterData == null)
            return;
        // Replaces the dictionary made in the constructor or by an earlier call.
        initChapterStae = new Dictionary<long, int>();
        for (int i = 0; i < _ChapterData.Length; i++)
        {
            string[] _Data = _ChapterData[i].Split(',');
            if (_Data == null)
                continue;
            try
            {
                int _ChapterId = int.Parse(_Data[0]);
                int _SubId = int.Parse(_Data[1]);
                int _State = int.Parse(_Data[2]);
                // The chapter id fills the upper 32 bits and the sub id is added below it: "3,2,1"
                // gives key 3 * 2^32 + 2 = 12884901890 with state 1.
                long _CharterSubId = (((long)_ChapterId) << 32) + _SubId;
                // Add throws on a repeated key, which the catch swallows, so the first state
                // listed for a chapter and sub id wins.
                initChapterStae.Add(_CharterSubId, _State);
            }
            catch (System.Exception)
            {

            }
        }
    }

    #endregion

    #region 初始技能

    public List<SkillItem> hadSkills;

    #endregion

    #region 属性存取

    /// <summary>
    /// 取得指定属性
    /// </summary>
    /// <param name="attr"></param>
    /// <returns></returns>
    public int GetAttr(EnumAttrType attr)
    {
        // Reading through the properties removes the key, so callers receive plain values; any
        // attribute type without a case returns 0.
        switch (attr)
        {
            case EnumAttrType.iMaxHp:                   return MaxHP;
            case EnumAttrType.iMaxEnergy:               return MaxEnergy ;
            case EnumAttrType.iMinAttack:               return MinAttack;
            case EnumAttrType.iMaxAttack:               return MaxAttack;
            case EnumAttrType.iDefense:                 return Defense;
            case EnumAttrType.iDodge:                   return Dodge;
            case EnumAttrType.iCrit:                    return Crit;
            case EnumAttrType.iExtraExp:                return ExtraExp;
            case EnumAttrType.iExtraGold:               return ExtraGold;
            case EnumAttrType.iFireAttack:              return FireAttack;
            case EnumAttrType.iFireDefense:             return FireDefense;
            case EnumAttrType.iLucky:                   return  Lucky;
            case EnumAttrType.iMagic:                   return  Magic;
            case EnumAttrType.iMetallicityAttack:       return  MetallicityAttack;
            case EnumAttrType.iMetallicityDefense:      return  MetallicityDefense;
            case EnumAttrType.iMitigationRating:        return  MitigationRating;
            case EnumAttrType.iPenetrate:               return Penetrate;
            case EnumAttrType.iSoilAttack:              return SoilAttack;
            case EnumAttrType.iSoilDefense:             return SoilDefense;
            case EnumAttrType.iWeakness:                return  Weakness;
            case EnumAttrType.iWoodAttack:              return WoodAttack ;
            case EnumAttrType.iWoodDefense:             return WoodDefense;
            case EnumAttrType.iAirresAttack:            return AirresAttack;
            case EnumAttrType.iAirresDefense:           return AirresDefense;
            default:  return 0;
        }
    }
    /// <summary>
    /// 设置指定属性
    /// </summary>
    /// <param name="attr"></param>
    /// <param name="value"></param>
    public void SetAttr(EnumAttrType attr, int value)
    {
        // Writing through the properties applies the key; attribute types without a case are
        // ignored.
        switch (attr)
        {
            case EnumAttrType.iMaxHp: MaxHP = value; break;
            case EnumAttrType.iMaxEnergy: MaxEnergy = value; break;
            case EnumAttrType.iMinAttack: MinAttack = value; break;
            case EnumAttrType.iMaxAttack: MaxAttack = value; break;
            case EnumAttrType.iDefense: Defense = value; break;
            case EnumAttrType.iDodge: Dodge = value; break;
            case EnumAttrType.iCrit: Crit = value; break;
            case EnumAttrType.iExtraExp: ExtraExp = value; break;
            case EnumAttrType.iExtraGold: ExtraGold = value; break;
            case EnumAttrType.iFireAttack: FireAttack = value; break;
            case EnumAttrType.iFireDefense: FireDefense = value; break;
            case EnumAttrType.iLucky: Lucky = value; break;
            case EnumAttrType.iMagic: Magic = value; break;
            case EnumAttrType.iMetallicityAttack: MetallicityAttack = value; break;
            case EnumAttrType.iMetallicityDefense: MetallicityDefense = value; break;
            case EnumAttrType.iMitigationRating: MitigationRating = value; break;
            case EnumAttrType.iPenetrate: Penetrate = value; break;
            case EnumAttrType.iSoilAttack: SoilAttack = value; break;
            case EnumAttrType.iSoilDefense: SoilDefense = value; break;
            case EnumAttrType.iWeakness: Weakness = value; break;
            case EnumAttrType.iWoodAttack: WoodAttack = value; break;
            case EnumAttrType.iWoodDefense: WoodDefense = value; break;
            case EnumAttrType.iAirresAttack: AirresAttack = value; break;
            case EnumAttrType.iAirresDefense: AirresDefense = value; break;
        }
    }
        
    #endregion
}
/// <summary>
/// 玩家等级数据类
/// </summary>
public class LevelUpData
{
    /// <summary>
    /// Per-level figures are stored plainly here, with no key applied.
    /// </summary>
    public int iLevel;
    public int iMaxHp;
    public int iMaxEnergy;
    public int iMinAttack;
    public int iMaxAttack;
    public int iDefense;
    public int iMagic;
    public int iCrit;
    public int iDodge;
    public int fRecoveryHp;
    public int fRecoveryEnergy;
    public int iExtraGold;
    public int iExtraExp;
    public int iPenetrate;
    public int iLucky;
    public int fCritHurtRate;
    public int fMoveSpeed;
    public int iMitigationRating;
    public int iMetallicityAttack;
    public int iFireAttack;
    public int iAirresAttack;
    public int iWoodAttack;
    public int iSoilAttack;
    public int iMetallicityDefense;
    public int iFireDefense;
    public int iAirresDefense;
    public int iWoodDefense;
    public int iSoilDefense;
    public int iUpdateExperience;
    public int iStatpoint;
    

}
/// <summary>
/// 属性浮动数据类
/// </summary>
public class AttrToReal
{
    /// <summary>
    /// Pairs an attribute type with a min and max range and an additional value, stored as plain
    /// fields.
    /// </summary>
    public EnumAttrType Type;
    public int iMinValue;
    public int iMaxValue;
    public int iAdditionValue;
}
/// <summary>
/// 天赋类 （在基础属性或技能属性的基础上面增加多少属性值）
/// </summary>
public class StatPoint
{
    public int iId;                                  //技能id
    public string strName;                           //技能名字
    public int iStartLevel;                          //开始学习等级
    private int iCurrLevel;                          //当前等级
    public int iMaxLevel;                            //最高等级
    public EnumAttrType affectAttr;                  //被天赋影响的属性
    public EAffectType affectFlag;                   //影响方式（加法还是乘法）
    public int[] affectValues;                   //天赋分配后将额外增加的属性值
    public byte affectSkillType;                     //影响的是什么技能（攻击，防御）
    public int iAddPoint;                            //每次增加的天赋点数
    public string strDes;

    /// <summary>
    /// The level is stored plainly, unlike the player's masked properties.
    /// </summary>
    public int CurrLevel
    {
        get { return iCurrLevel; }
        set { iCurrLevel = value; }
    }
    public void InitAffectValue(string info)
    {
        // Null, empty or "-1" return early and leave affectValues as it was, which is null if it
        // was never set.
        if (info == null || info == string.Empty || info == "-1")
            return;
        string[] _StringValue = info.Split('|');
        if (_StringValue == null) return;

        List<int> _Value = new List<int>();
        for (int i = 0; i < _StringValue.Length; i++)
        {
            // int.Parse is not guarded here, so a malformed number throws to the caller and
            // affectValues keeps its previous array.
            _Value.Add(int.Parse(_StringValue[i]));
        }
        affectValues = _Value.ToArray();
    }
    /// <summary>
    /// 取得当前等级的属性值
    /// </summary>
    public int CurrAffectValue
    {
        get
        {
            // Level 0, or no values loaded, counts as no bonus.
            if (affectValues == null || CurrLevel == 0)
                return 0;
            int _Value = 0;
            for (int i = 0; i < affectValues.Length; i++)
            {
                // The sum runs over indices 0 through CurrLevel inclusive, capped by the array
                // length: values {2, 3, 5} at level 1 add 2 and 3 to give 5, and level 5 sums all
                // three to give 10.
                if (i > CurrLevel)
                    break;
                _Value += affectValues[i];
            }
            return _Value;
        }
    }

}
