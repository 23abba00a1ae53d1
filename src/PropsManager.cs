using System.Collections.Generic;
using UnityEngine;
using ComponentEngine;

/// <summary>
/// 物品管理: the props tables, the bag, the dungeon's harvest, the quick slots and the rules of
/// using, selling, enchanting, reforming and strengthening items. Template ids 1, 2 and 3 are the
/// currencies (EComsumeType): getting or using them changes the record, not the bag.
/// </summary>
public class PropsManager
{
    /// <summary>PlayerPrefs keys of the bag ("prop|prop…", see PropsToString) and of the package
    /// state ("unlockCount|slot,slot…").</summary>
    public const string KEY_PROPS = "PLAYER_PROPS";
    public const string KEY_PACKAGE = "PLAYER_PACKAGE";

    /// <summary>Bag cells at the start, cells each unlock adds and the most unlocks.</summary>
    public const int INIT_PACKAGE_COUNT = 20;
    public const int UNLOCK_PACKAGE_COUNT = 5;
    public const int MAX_UNLOCK_COUNT = 4;
    /// <summary>Diamonds for the next unlock: this times the unlocks done plus one.</summary>
    public const int UNLOCK_CONSUME = 20;
    /// <summary>Attribute value of one enchant level.</summary>
    public const int ENCHANT_VALUE_PER_LEVEL = 10;
    /// <summary>Diamonds of a reform: this times the reforms done plus one.</summary>
    public const int REMOULD_CONSUME = 10;
    /// <summary>Gold of a strengthen: this times the strengthen level plus one.</summary>
    public const int STRENGTHEN_CONSUME = 200;

    public delegate void OnPackageChange();
    public delegate void OnUseProps(int templateId, int count);
    public delegate void OnDSProps(Props prop);
    /// <summary>The bag's content or size changed.</summary>
    public static OnPackageChange onPackageChange;
    /// <summary>A prop was used up (consumed by the player).</summary>
    public static OnUseProps onUseProps;
    /// <summary>A prop was deleted or sold from the bag.</summary>
    public static OnDSProps onDSProps;

    private static Dictionary<int, BaseProps> allBaseProps = new Dictionary<int, BaseProps>();
    private static Dictionary<int, AttrValueRange> allMainAttr = new Dictionary<int, AttrValueRange>();
    private static Dictionary<long, List<AttrValueRange>> allAssistAttr = new Dictionary<long, List<AttrValueRange>>();
    private static List<StrengthenSuccessRate> allStrengthenRate = new List<StrengthenSuccessRate>();

    private static List<Props> allProps = new List<Props>();
    private static List<Props> harvestProps = new List<Props>();
    private static List<int> currEquipPropList = new List<int>();
    private static int iUnlockCount = 0;

    /// <summary>
    /// The props in the bag (not the worn equipment).
    /// </summary>
    public static List<Props> AllProps
    {
        get { return allProps; }
    }

    /// <summary>
    /// Cells the bag has now.
    /// </summary>
    public static int UnlockPackageCount
    {
        get { return INIT_PACKAGE_COUNT + iUnlockCount * UNLOCK_PACKAGE_COUNT; }
    }

    /// <summary>
    /// Cells the bag has once every unlock is done.
    /// </summary>
    public static int MaxPackageCount
    {
        get { return INIT_PACKAGE_COUNT + MAX_UNLOCK_COUNT * UNLOCK_PACKAGE_COUNT; }
    }

    /// <summary>
    /// Currency and amount the next unlock costs (diamonds, growing with each unlock).
    /// </summary>
    public static void GetUnlockPackageConsume(ref int type, ref int value)
    {
        type = (int)EComsumeType.EDiamond;
        value = UNLOCK_CONSUME * (iUnlockCount + 1);
    }

    public static bool IsFull
    {
        get { return allProps.Count >= UnlockPackageCount; }
    }

    #region 读取dat
    /// <summary>
    /// Reads the prop templates (ti_daoju.dat), the main attribute ranges (ti_shuxing.dat), the
    /// chapters' assist attribute pools (ti_fushuxing.dat) and the strengthen rates
    /// (ti_qianghua.dat). Each table starts with a short row count.
    /// </summary>
    public void LoadBasePropsFromDat()
    {
        allBaseProps.Clear();
        FileIO file = new FileIO("ti_daoju.dat", true);
        if (file.CheckFile())
        {
            try
            {
                int size = file.GetShort();
                for (int i = 0; i < size; i++)
                {
                    BaseProps b = new BaseProps();
                    b.iTempleteId = file.GetInt();
                    b.strName = file.GetString();
                    b.strIcon = file.GetString();
                    b.strModel = file.GetString();
                    b.strEvent = file.GetString();
                    b.strDes = file.GetString();
                    b.iQuality = file.GetShort();
                    b.iLevel = file.GetShort();
                    b.iChapter = file.GetInt();
                    b.iMode = file.GetInt();
                    b.iBigType = (EPropType)file.GetByte();
                    b.iSmallType = file.GetInt();
                    b.iMaxStack = file.GetInt();
                    b.sellType = (EComsumeType)file.GetByte();
                    b.iSellValue = file.GetInt();
                    b.iFirParm = file.GetInt();
                    b.strSecParm = file.GetString();
                    int[] assist = ParseInts(file.GetString());
                    if (assist != null)
                    {
                        b.necessaryAssistAttr = new EnumAttrType[assist.Length];
                        for (int j = 0; j < assist.Length; j++)
                        {
                            b.necessaryAssistAttr[j] = (EnumAttrType)assist[j];
                        }
                    }
                    b.mainAttr = ParseInts(file.GetString());
                    b.iRandomAssistAttrCount = file.GetInt();
                    allBaseProps[b.iTempleteId] = b;
                }
            }
            catch (System.Exception e)
            {
                Debuger.LogError(e.ToString());
            }
        }
        file.Close();

        allMainAttr.Clear();
        file = new FileIO("ti_shuxing.dat", true);
        if (file.CheckFile())
        {
            int size = file.GetShort();
            for (int i = 0; i < size; i++)
            {
                int id = file.GetInt();
                allMainAttr[id] = ReadAttrValueRange(file);
            }
        }
        file.Close();

        allAssistAttr.Clear();
        file = new FileIO("ti_fushuxing.dat", true);
        if (file.CheckFile())
        {
            int size = file.GetShort();
            for (int i = 0; i < size; i++)
            {
                long refid = (((long)file.GetInt()) << 32) + file.GetInt();
                if (!allAssistAttr.ContainsKey(refid))
                {
                    allAssistAttr.Add(refid, new List<AttrValueRange>());
                }
                allAssistAttr[refid].Add(ReadAttrValueRange(file));
            }
        }
        file.Close();

        allStrengthenRate.Clear();
        file = new FileIO("ti_qianghua.dat", true);
        if (file.CheckFile())
        {
            int size = file.GetShort();
            for (int i = 0; i < size; i++)
            {
                StrengthenSuccessRate rate = new StrengthenSuccessRate();
                rate.iMainChapter = file.GetInt();
                rate.iAdditionChapter = file.GetInt();
                rate.iInitRealRate = file.GetInt();
                rate.iInitShowRate = file.GetInt();
                rate.iBeginRedLevel = file.GetInt();
                rate.iRedRealRate = file.GetInt();
                rate.iRedShowRate = file.GetInt();
                allStrengthenRate.Add(rate);
            }
        }
        file.Close();
    }

    /// <summary>
    /// Reads byte type, int min, int max.
    /// </summary>
    static AttrValueRange ReadAttrValueRange(FileIO file)
    {
        AttrValueRange range = new AttrValueRange();
        range.Type = (EnumAttrType)file.GetByte();
        range.iMinValue = file.GetInt();
        range.iMaxValue = file.GetInt();
        return range;
    }

    /// <summary>
    /// "1|2|3" gives {1,2,3}; null, empty and "-1" give null.
    /// </summary>
    public static int[] ParseInts(string info)
    {
        if (info == null || info == string.Empty || info == "-1")
        {
            return null;
        }
        string[] values = info.Split('|');
        int[] re = new int[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            re[i] = int.Parse(values[i]);
        }
        return re;
    }
    #endregion

    public AttrValueRange GetMainAttr(int id)
    {
        return allMainAttr[id];
    }

    /// <summary>
    /// A copy of the chapter's assist attribute pool, so the caller may remove from it; an unknown
    /// chapter gives an empty list.
    /// </summary>
    public static List<AttrValueRange> GetChapterAssistAttr(long chapterRefid)
    {
        List<AttrValueRange> re = new List<AttrValueRange>();
        if (allAssistAttr.ContainsKey(chapterRefid))
        {
            foreach (AttrValueRange range in allAssistAttr[chapterRefid])
            {
                re.Add(AttrValueRange.Clone(range));
            }
        }
        return re;
    }

    static BaseProps GetBaseProps(int templateId)
    {
        BaseProps b;
        allBaseProps.TryGetValue(templateId, out b);
        return b;
    }

    /// <summary>
    /// Makes an item of the template; equipment rolls its attributes unless record is set (the
    /// record then fills them). Null for an unknown template.
    /// </summary>
    public static Props CreateProps(int id, int count = 1, bool record = false)
    {
        BaseProps b = GetBaseProps(id);
        if (b == null)
        {
            Debuger.LogError("CreateProps: no template " + id);
            return null;
        }
        Props p = new Props(b, count, record);
        UpdateConsume(p);
        return p;
    }

    /// <summary>
    /// Equipment can be strengthened and, when it has assist attributes, reformed; the costs grow
    /// with the strengthen level and with the reforms done.
    /// </summary>
    static void UpdateConsume(Props p)
    {
        p.canStrengthen = p.iBigType == EPropType.Equipment;
        p.strengthenComsumeType = EComsumeType.EGold;
        p.iStrengthenComsumeValue = STRENGTHEN_CONSUME * (p.StrengthenLevel + 1);
        p.canRemould = p.canStrengthen && p.assistAttr != null && p.assistAttr.Length > 0;
        p.remouldComsumeType = EComsumeType.EDiamond;
        p.iRemouldComsumeValue = REMOULD_CONSUME * (p.iRemouldTime + 1);
    }

    #region 获得,使用,删除
    public static void HandleGetProps(int templateId, int count, bool show = false, string reason = null)
    {
        BaseProps b = GetBaseProps(templateId);
        if (b == null || count <= 0)
        {
            return;
        }
        // Items that do not stack (equipment) are made one by one, each with its own roll.
        if (b.iMaxStack <= 1 && templateId > (int)EComsumeType.EExp)
        {
            for (int i = 0; i < count; i++)
            {
                HandleGetProps(CreateProps(templateId), show, reason);
            }
            return;
        }
        HandleGetProps(CreateProps(templateId, count), show, reason);
    }

    /// <summary>
    /// Currencies go to the record (gold found in a dungeon waits in TempRecord until the run is
    /// kept). Other props join the bag, filling stacks of the same template first. show marks a
    /// new gain: in a dungeon it becomes harvest, and with the bag full the player is asked to make
    /// room first (ToDelPropsQuestion gives the prop once the package closes). Without show (props
    /// given back from work slots or taken off) the prop always goes in.
    /// </summary>
    public static void HandleGetProps(Props p, bool show = false, string reason = null)
    {
        if (p == null)
        {
            return;
        }
        switch (p.iTempleteId)
        {
            case (int)EComsumeType.ERMB:
                return;
            case (int)EComsumeType.EDiamond:
                PlayerManager.currRecord.ModifyDiamond(p.iCurrStack, reason);
                return;
            case (int)EComsumeType.EGold:
                if (PlayerManager.IsInFuben)
                {
                    TempRecord.AddGold(p.iCurrStack);
                }
                else
                {
                    PlayerManager.currRecord.ModifyGold(p.iCurrStack, reason);
                }
                return;
            case (int)EComsumeType.EExp:
                Control.playerManager.AddExperience(p.iCurrStack);
                return;
        }
        if (show && IsFull)
        {
            Control.guiManager.OpenGUI(new QuestionGUI(S._("背包已满,是否整理背包?"), new ToDelPropsQuestion(p)));
            return;
        }
        if (show && PlayerManager.IsInFuben)
        {
            p.isNewHarvest = true;
        }
        // The given prop keeps its count when stacks take it all, as callers show it afterwards.
        int left = p.iCurrStack;
        if (p.iMaxStack > 1)
        {
            foreach (Props q in allProps)
            {
                if (q.iTempleteId != p.iTempleteId || q.isNewHarvest != p.isNewHarvest || q.iCurrStack >= q.iMaxStack)
                {
                    continue;
                }
                int move = Mathf.Min(left, q.iMaxStack - q.iCurrStack);
                q.iCurrStack += move;
                left -= move;
                if (left <= 0)
                {
                    break;
                }
            }
        }
        if (left > 0)
        {
            p.iCurrStack = left;
            allProps.Add(p);
            if (p.isNewHarvest && !harvestProps.Contains(p))
            {
                harvestProps.Add(p);
            }
        }
        PackageChanged();
    }

    static void PackageChanged()
    {
        if (onPackageChange != null)
        {
            onPackageChange();
        }
    }

    /// <summary>
    /// Takes a prop out of the bag without selling it (it goes into a work slot or is worn).
    /// </summary>
    public static void DelProp(Props p)
    {
        allProps.Remove(p);
        PackageChanged();
    }

    /// <summary>
    /// Removes sold or deleted props from the bag and the harvest; the gold of a sale is given by
    /// the caller.
    /// </summary>
    public static void HandleSellOrDelProps(List<Props> list)
    {
        foreach (Props p in list)
        {
            allProps.Remove(p);
            harvestProps.Remove(p);
            if (onDSProps != null)
            {
                onDSProps(p);
            }
        }
        PackageChanged();
    }

    /// <summary>
    /// How many the player has: the diamonds or gold of the record, otherwise the stacks in the
    /// bag.
    /// </summary>
    public static int GetPropsCount(int templateId)
    {
        switch (templateId)
        {
            case (int)EComsumeType.EDiamond:
                return PlayerManager.currRecord.Diamond;
            case (int)EComsumeType.EGold:
                return PlayerManager.currRecord.Gold;
        }
        int count = 0;
        foreach (Props p in allProps)
        {
            if (p.iTempleteId == templateId)
            {
                count += p.iCurrStack;
            }
        }
        return count;
    }

    public static int GetSurplusPackageCount()
    {
        return Mathf.Max(0, UnlockPackageCount - allProps.Count);
    }

    /// <summary>
    /// Whether the player has value of the template. When not and showTip is set, diamonds ask to
    /// go to the store (onClose runs when it closes), anything else shows a tip.
    /// </summary>
    public static bool CheckHadEnoughProps(int type, int value, bool showTip = true, OnUIClose onClose = null)
    {
        if (GetPropsCount(type) >= value)
        {
            return true;
        }
        if (showTip)
        {
            if (type == (int)EComsumeType.EDiamond)
            {
                Control.guiManager.OpenGUI(new QuestionGUI(S._("钻石不足,是否前往商城购买?"), new GoToStoreQuestion(onClose)));
            }
            else
            {
                BaseProps b = GetBaseProps(type);
                string name = type < CommonTexture.EconomicName.Length ? CommonTexture.EconomicName[type] : (b == null ? string.Empty : b.strName);
                Control.guiManager.OpenGUI(new TipsInfoGUI(2f, string.Format(S._("{0}不足!"), name)));
            }
        }
        return false;
    }

    /// <summary>
    /// Spends count of the template: diamonds and gold from the record, props from the bag's
    /// stacks. A template below 0 spends nothing. With isUse set, onUseProps reports it.
    /// </summary>
    public static void HandleUsePropsByTemplateId(int templateId, int count, string reason = "", bool isUse = true)
    {
        if (templateId < 0 || count <= 0)
        {
            return;
        }
        if (templateId == (int)EComsumeType.EDiamond)
        {
            PlayerManager.currRecord.ModifyDiamond(-count, reason);
        }
        else if (templateId == (int)EComsumeType.EGold)
        {
            PlayerManager.currRecord.ModifyGold(-count, reason);
        }
        else
        {
            int left = count;
            for (int i = allProps.Count - 1; i >= 0 && left > 0; i--)
            {
                Props p = allProps[i];
                if (p.iTempleteId != templateId)
                {
                    continue;
                }
                int use = Mathf.Min(left, p.iCurrStack);
                p.iCurrStack -= use;
                left -= use;
                if (p.iCurrStack <= 0)
                {
                    allProps.RemoveAt(i);
                    harvestProps.Remove(p);
                }
            }
            PackageChanged();
        }
        if (isUse && onUseProps != null)
        {
            onUseProps(templateId, count);
        }
    }

    /// <summary>
    /// Adds a row of bag cells; the caller has paid GetUnlockPackageConsume.
    /// </summary>
    public static void HanleUnlockPackage()
    {
        if (iUnlockCount < MAX_UNLOCK_COUNT)
        {
            iUnlockCount++;
        }
        PackageChanged();
    }
    #endregion

    #region 副本
    /// <summary>
    /// The props got in this dungeon run (a copy).
    /// </summary>
    public static List<Props> GetAllHarvest()
    {
        return new List<Props>(harvestProps);
    }

    /// <summary>
    /// Leaving a dungeon: a kept run (save) makes its harvest ordinary props, otherwise the harvest
    /// is lost.
    /// </summary>
    public static void BackToTown(bool save)
    {
        if (!save)
        {
            // Stacks filled by harvest are harvest themselves, so merged gains go too.
            allProps.RemoveAll(delegate (Props p)
            {
                return p.isNewHarvest;
            });
        }
        foreach (Props p in allProps)
        {
            p.isNewHarvest = false;
        }
        foreach (Props p in harvestProps)
        {
            p.isNewHarvest = false;
        }
        harvestProps.Clear();
        PackageChanged();
    }

    /// <summary>
    /// The template of each quick slot of the dungeon screen (0 = empty).
    /// </summary>
    public static int[] GetCurrEquipPropList()
    {
        return currEquipPropList.ToArray();
    }

    public static void SetCurrEquipPropList(int slot, int templateId)
    {
        while (currEquipPropList.Count <= slot)
        {
            currEquipPropList.Add(0);
        }
        currEquipPropList[slot] = templateId;
    }
    #endregion

    #region 附魔,镀金
    /// <summary>
    /// Puts dragged into a work slot and gives the slot's old prop back to the bag. Worn equipment
    /// stays worn; one item is split off a stack; anything else leaves the bag.
    /// </summary>
    public static Props HandleEnchantOrGildPropsChange(Props slotOld, Props dragged)
    {
        if (slotOld != null && !slotOld.hadEquipment)
        {
            HandleGetProps(slotOld, false);
        }
        if (dragged.hadEquipment)
        {
            return dragged;
        }
        if (dragged.iCurrStack > 1)
        {
            dragged.iCurrStack--;
            return CreateProps(dragged.iTempleteId, 1, true);
        }
        DelProp(dragged);
        return dragged;
    }

    /// <summary>
    /// The enchants the materials can give: the same attribute and level from several materials
    /// add their rates. consume is the energy all materials cost (their iFirParm).
    /// </summary>
    public static List<EnchantAffect> CheckEnchantEuipment(Props main, Props[] materials, ref int consume)
    {
        consume = 0;
        List<EnchantAffect> list = new List<EnchantAffect>();
        if (main == null)
        {
            return list;
        }
        foreach (Props m in materials)
        {
            if (m == null || m.enchantList == null)
            {
                continue;
            }
            consume += m.iFirParm;
            for (int i = 0; i < m.enchantList.Length; i++)
            {
                EnchantAffect affect = list.Find(delegate (EnchantAffect a)
                {
                    return a.Type == m.enchantList[i] && a.iLevel == m.enchantLevel[i];
                });
                if (affect == null)
                {
                    affect = new EnchantAffect();
                    affect.Type = m.enchantList[i];
                    affect.iLevel = m.enchantLevel[i];
                    list.Add(affect);
                }
                affect.iShowRate += m.enchantShowRate[i];
                affect.iRealRate += m.enchantRealRate[i];
            }
        }
        return list;
    }

    /// <summary>
    /// Draws one number below 1000 against the real rates in turn: the affect it falls in becomes
    /// the equipment's enchant (replacing an older one); past them all the enchant fails.
    /// </summary>
    public static bool EnchantEquipment(ref Props main, List<EnchantAffect> affects)
    {
        if (main == null || affects == null)
        {
            return false;
        }
        int r = Random.Range(0, 1000);
        foreach (EnchantAffect a in affects)
        {
            r -= a.iRealRate;
            if (r < 0)
            {
                main.enchantAttr = new Attr(a.Type, a.Value);
                return true;
            }
        }
        return false;
    }
    #endregion

    #region 洗练
    public static void CheckRemouldConsume(Props p, ref byte type, ref int value)
    {
        UpdateConsume(p);
        type = (byte)p.remouldComsumeType;
        value = p.iRemouldComsumeValue;
    }

    /// <summary>
    /// Rolls the assist attribute at index again from the item's chapter pool, avoiding the types
    /// its other assist attributes hold. That index is the only one the item may reform from now
    /// on.
    /// </summary>
    public static void RemouldEquipment(ref Props p, int index)
    {
        if (p == null || p.assistAttr == null || index < 0 || index >= p.assistAttr.Length)
        {
            return;
        }
        Attr[] assist = p.assistAttr;
        List<AttrValueRange> pool = GetChapterAssistAttr(p.iChapterRefid);
        pool.RemoveAll(delegate (AttrValueRange r)
        {
            for (int i = 0; i < assist.Length; i++)
            {
                if (i != index && assist[i].Type == r.Type)
                {
                    return true;
                }
            }
            return false;
        });
        if (pool.Count > 0)
        {
            AttrValueRange pick = pool[Random.Range(0, pool.Count)];
            assist[index] = new Attr(pick.Type, pick.RandomValue);
        }
        p.iRemouldAssistAttrIndex = index;
        p.iRemouldTime++;
        UpdateConsume(p);
    }
    #endregion

    #region 强化
    /// <summary>
    /// The strengthen rates of an item: the row of its chapter and mode, else the first row of its
    /// chapter, else the first row. A strengthen level raises the main attributes by a tenth each
    /// (PlayerManager.CalcuEquipmentAttributeChange). The item's fee is brought up to its level
    /// first, as CheckRemouldConsume does for a reform.
    /// </summary>
    public static StrengthenSuccessRate GetStrengthenSuccessRate(Props main)
    {
        UpdateConsume(main);
        StrengthenSuccessRate rate = allStrengthenRate.Find(delegate (StrengthenSuccessRate r)
        {
            return r.iMainChapter == main.iChapter && r.iAdditionChapter == main.iMode;
        });
        if (rate == null)
        {
            rate = allStrengthenRate.Find(delegate (StrengthenSuccessRate r) { return r.iMainChapter == main.iChapter; });
        }
        return rate != null || allStrengthenRate.Count == 0 ? rate : allStrengthenRate[0];
    }
    #endregion

    #region 存档
    /// <summary>
    /// "template,count,quality,strengthen,remouldIndex,remouldTimes,lock,harvest,main,assist,enchant";
    /// attribute lists are "type:value/type:value", "-" when empty.
    /// </summary>
    public static string PropsToString(Props p)
    {
        return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}", p.iTempleteId, p.iCurrStack, p.Quality,
            p.StrengthenLevel, p.iRemouldAssistAttrIndex, p.iRemouldTime, p.Lock ? 1 : 0, p.isNewHarvest ? 1 : 0,
            AttrsToString(p.mainAttr), AttrsToString(p.assistAttr), AttrsToString(p.enchantAttr == null ? null : new Attr[] { p.enchantAttr }));
    }

    static string AttrsToString(Attr[] attrs)
    {
        if (attrs == null || attrs.Length == 0)
        {
            return "-";
        }
        string re = string.Empty;
        foreach (Attr a in attrs)
        {
            re += (re == string.Empty ? string.Empty : "/") + (int)a.Type + ":" + a.iValue;
        }
        return re;
    }

    static Attr[] StringToAttrs(string info)
    {
        if (info == "-")
        {
            return null;
        }
        string[] values = info.Split('/');
        Attr[] re = new Attr[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            string[] kv = values[i].Split(':');
            re[i] = new Attr((EnumAttrType)int.Parse(kv[0]), int.Parse(kv[1]));
        }
        return re;
    }

    /// <summary>
    /// Rebuilds a prop written by PropsToString; null when its template is gone.
    /// </summary>
    public static Props StringToProps(string info)
    {
        string[] v = info.Split(',');
        Props p = CreateProps(int.Parse(v[0]), int.Parse(v[1]), true);
        if (p == null)
        {
            return null;
        }
        p.Quality = short.Parse(v[2]);
        p.StrengthenLevel = int.Parse(v[3]);
        p.iRemouldAssistAttrIndex = int.Parse(v[4]);
        p.iRemouldTime = int.Parse(v[5]);
        p.Lock = v[6] == "1";
        p.isNewHarvest = v[7] == "1";
        p.mainAttr = StringToAttrs(v[8]);
        p.assistAttr = StringToAttrs(v[9]);
        Attr[] enchant = StringToAttrs(v[10]);
        p.enchantAttr = enchant == null ? null : enchant[0];
        UpdateConsume(p);
        return p;
    }

    /// <summary>
    /// Empties the bag, the harvest and the package state (a new record starts from nothing).
    /// </summary>
    public static void DelSaveData()
    {
        allProps.Clear();
        harvestProps.Clear();
        currEquipPropList.Clear();
        iUnlockCount = 0;
    }

    public static void SaveData()
    {
        string bag = string.Empty;
        foreach (Props p in allProps)
        {
            bag += (bag == string.Empty ? string.Empty : "|") + PropsToString(p);
        }
        PlayerPrefs.SetString(KEY_PROPS, bag);
        string slots = string.Empty;
        foreach (int tpl in currEquipPropList)
        {
            slots += (slots == string.Empty ? string.Empty : ",") + tpl;
        }
        PlayerPrefs.SetString(KEY_PACKAGE, iUnlockCount + "|" + slots);
    }

    /// <summary>
    /// Reads the bag and package state back; harvest-marked props are the harvest of the run left
    /// unfinished.
    /// </summary>
    public static void LoadSaveData()
    {
        DelSaveData();
        string bag = PlayerPrefs.GetString(KEY_PROPS);
        if (bag != string.Empty)
        {
            foreach (string info in bag.Split('|'))
            {
                Props p = StringToProps(info);
                if (p == null)
                {
                    continue;
                }
                allProps.Add(p);
                if (p.isNewHarvest)
                {
                    harvestProps.Add(p);
                }
            }
        }
        string[] package = PlayerPrefs.GetString(KEY_PACKAGE).Split('|');
        if (package.Length > 1)
        {
            iUnlockCount = int.Parse(package[0]);
            int[] slots = ParseInts(package[1].Replace(',', '|'));
            if (slots != null)
            {
                currEquipPropList.AddRange(slots);
            }
        }
    }

    /// <summary>
    /// Worn equipment that came from the current run also counts as harvest: the harvest takes
    /// the flagged pieces of equipment in place of any worn ones it held.
    /// </summary>
    public static void ResetEquipmentHarvest(Props[] equipment)
    {
        harvestProps.RemoveAll(delegate (Props p) { return p.hadEquipment; });
        foreach (Props p in equipment)
        {
            if (p != null && p.isNewHarvest)
            {
                harvestProps.Add(p);
            }
        }
    }
    #endregion
}
