using System.Collections.Generic;
using UnityEngine;
using ComponentEngine;

/// <summary>
/// 玩家管理: the player, its record and equipment, the player tables (ti_juese, ti_dengji,
/// ti_tianfu), the player's unit in the scene, and creating, loading and saving the record.
/// </summary>
public class PlayerManager
{
    /// <summary>Worn equipment: "prop|prop…" (PropsManager.PropsToString; the slot is the small type).</summary>
    public const string KEY_EQUIPMENT = "PLAYER_EQUIPMENT";
    public const int EQUIPMENT_COUNT = 8;

    public static bool IsInFuben;
    public static Player currPlayer;
    public static Record currRecord;
    public static DomeUnitCore currPlayerUnit;
    public static GameObject currPlayerGameObject;
    public static PositionComponent currPlayerPos;
    public static CombatPartComponent currPlayerFightAttr;
    public static List<SkillItem> CurrSkillList;
    /// <summary>Worn equipment; the index is the equipment's small type (EEquipmentType).</summary>
    public static Props[] Equipment = new Props[EQUIPMENT_COUNT];

    public delegate void OnEquipmentChange(Props equipment);
    public static OnEquipmentChange onEquipmentChange;

    /// <summary>The talents with the levels the player has raised them to.</summary>
    public static List<StatPoint> AllStatPoint = new List<StatPoint>();

    private Dictionary<int, LevelUpData> allLevelUpData = new Dictionary<int, LevelUpData>();

    #region 角色表
    private int iActorId;
    private string strName, strPhoto, strBaseModel, strOrigionHead, strOrigionCloth, strOrigionWeapon;
    private int iOrigionSkill;
    private float fScale;
    private int iInitGold, iInitDiamond;
    private string strInitProp, strInitEquip, strInitChapter;
    private int[] initSkills;

    /// <summary>
    /// ti_juese.dat: the player {int actorId, string name, string photo, string baseModel, string
    /// head, string cloth, string weapon, int origionSkill, float scale, int gold, int diamond,
    /// string initProps "id,count|…", string initEquipment "id[,strengthen]|…", string
    /// initChapters "chapterId,mode,state|…", string skills "id|id…"}.
    /// ti_dengji.dat: short n; n × LevelUpData's 30 ints in field order.
    /// ti_tianfu.dat: short n; n × {int id, string name, int startLevel, int maxLevel, byte attr,
    /// byte affectFlag, string values "v|v…", byte group, int addPoint, string des}.
    /// With a record the talent levels saved in it are read too.
    /// </summary>
    public void LoadPlayerData(bool isHadRecord)
    {
        FileIO file = new FileIO("ti_juese.dat", true);
        if (file.CheckFile())
        {
            iActorId = file.GetInt();
            strName = file.GetString();
            strPhoto = file.GetString();
            strBaseModel = file.GetString();
            strOrigionHead = file.GetString();
            strOrigionCloth = file.GetString();
            strOrigionWeapon = file.GetString();
            iOrigionSkill = file.GetInt();
            fScale = file.GetFloat();
            iInitGold = file.GetInt();
            iInitDiamond = file.GetInt();
            strInitProp = file.GetString();
            strInitEquip = file.GetString();
            strInitChapter = file.GetString();
            initSkills = PropsManager.ParseInts(file.GetString());
        }
        file.Close();

        allLevelUpData.Clear();
        file = new FileIO("ti_dengji.dat", true);
        if (file.CheckFile())
        {
            int size = file.GetShort();
            for (int i = 0; i < size; i++)
            {
                LevelUpData d = new LevelUpData();
                d.iLevel = file.GetInt(); d.iMaxHp = file.GetInt(); d.iMaxEnergy = file.GetInt();
                d.iMinAttack = file.GetInt(); d.iMaxAttack = file.GetInt(); d.iDefense = file.GetInt();
                d.iMagic = file.GetInt(); d.iCrit = file.GetInt(); d.iDodge = file.GetInt();
                d.fRecoveryHp = file.GetInt(); d.fRecoveryEnergy = file.GetInt(); d.iExtraGold = file.GetInt();
                d.iExtraExp = file.GetInt(); d.iPenetrate = file.GetInt(); d.iLucky = file.GetInt();
                d.fCritHurtRate = file.GetInt(); d.fMoveSpeed = file.GetInt(); d.iMitigationRating = file.GetInt();
                d.iMetallicityAttack = file.GetInt(); d.iFireAttack = file.GetInt(); d.iAirresAttack = file.GetInt();
                d.iWoodAttack = file.GetInt(); d.iSoilAttack = file.GetInt(); d.iMetallicityDefense = file.GetInt();
                d.iFireDefense = file.GetInt(); d.iAirresDefense = file.GetInt(); d.iWoodDefense = file.GetInt();
                d.iSoilDefense = file.GetInt(); d.iUpdateExperience = file.GetInt(); d.iStatpoint = file.GetInt();
                allLevelUpData[d.iLevel] = d;
            }
        }
        file.Close();

        AllStatPoint.Clear();
        file = new FileIO("ti_tianfu.dat", true);
        if (file.CheckFile())
        {
            int size = file.GetShort();
            for (int i = 0; i < size; i++)
            {
                StatPoint p = new StatPoint();
                p.iId = file.GetInt();
                p.strName = file.GetString();
                p.iStartLevel = file.GetInt();
                p.iMaxLevel = file.GetInt();
                p.affectAttr = (EnumAttrType)file.GetByte();
                p.affectFlag = (EAffectType)file.GetByte();
                p.InitAffectValue(file.GetString());
                p.affectSkillType = file.GetByte();
                p.iAddPoint = file.GetInt();
                p.strDes = file.GetString();
                AllStatPoint.Add(p);
            }
        }
        file.Close();

        string points = isHadRecord ? PlayerPrefs.GetString(Record.KEY_STATPOINT) : string.Empty;
        if (points != string.Empty)
        {
            foreach (string info in points.Split('|'))
            {
                string[] kv = info.Split(',');
                StatPoint p = AllStatPoint.Find(delegate (StatPoint s) { return s.iId.ToString() == kv[0]; });
                if (p != null)
                {
                    p.CurrLevel = int.Parse(kv[1]);
                }
            }
        }
    }

    /// <summary>
    /// A level-1 player of the table, in its original parts, with the table's skills.
    /// </summary>
    Player NewPlayer()
    {
        Player p = new Player();
        p.iActorId = iActorId;
        p.strName = strName;
        p.strPhoto = strPhoto;
        p.strBaseModel = strBaseModel;
        p.strOrigionHead = strOrigionHead;
        p.strOrigionCloth = strOrigionCloth;
        p.strOrigionWeapon = strOrigionWeapon;
        p.iOrigionSkill = iOrigionSkill;
        p.fScale = fScale;
        p.strInitEquip = strInitEquip;
        p.Level = 1;
        p.CurExperience = 0;
        if (initSkills != null)
        {
            for (int i = 0; i < initSkills.Length; i++)
            {
                p.hadSkills.Add(new SkillItem(initSkills[i], (byte)i));
            }
        }
        return p;
    }

    LevelUpData GetLevelUpData(int level)
    {
        LevelUpData d;
        allLevelUpData.TryGetValue(level, out d);
        return d;
    }

    /// <summary>
    /// Stat points the levels up to level have given.
    /// </summary>
    int GetLevelStatpoint(int level)
    {
        int points = 0;
        foreach (LevelUpData d in allLevelUpData.Values)
        {
            if (d.iLevel <= level)
            {
                points += d.iStatpoint;
            }
        }
        return points;
    }
    #endregion

    #region 存档
    /// <summary>
    /// A new record: the table's player, money, starting props, equipment and chapter states.
    /// </summary>
    public void CreateRecord()
    {
        currPlayer = NewPlayer();
        currRecord = new Record(iInitGold, iInitDiamond);
        currRecord.Statpoint = GetLevelStatpoint(currPlayer.Level);
        currPlayer.InitPropData(strInitProp);
        currPlayer.InitChapterState(strInitChapter);
        currPlayer.CreateInitProps();
        LoadEquipmentRecord(true);
        currPlayer.CreateChapterState();
        InitPlayersData();
        SaveAllPlayerData();
    }

    /// <summary>
    /// Reads the record: the player, money, bag, equipment and the run left unfinished, if any.
    /// </summary>
    public void LoadRecordData()
    {
        currPlayer = NewPlayer();
        currRecord = Record.Load(currPlayer);
        PropsManager.LoadSaveData();
        LoadEquipmentRecord(false);
        TempRecord.Load();
        Control.isHadExistFuben = PlayerPrefs.GetString(RecordId.CONTINUE_SCENE_STATE) != string.Empty;
    }

    /// <summary>
    /// The worn equipment: for a new record (isCreate) the table's starting equipment, otherwise
    /// what the record holds.
    /// </summary>
    public void LoadEquipmentRecord(bool isCreate)
    {
        Equipment = new Props[EQUIPMENT_COUNT];
        string info = PlayerPrefs.GetString(KEY_EQUIPMENT);
        if (isCreate)
        {
            currPlayer.CreateInitEquipment(ref Equipment);
        }
        else if (info != string.Empty)
        {
            foreach (string s in info.Split('|'))
            {
                Props p = PropsManager.StringToProps(s);
                if (p == null || p.iSmallType < 0 || p.iSmallType >= EQUIPMENT_COUNT)
                {
                    continue;
                }
                p.hadEquipment = true;
                Equipment[p.iSmallType] = p;
            }
        }
        PropsManager.ResetEquipmentHarvest(Equipment);
        RefreshEquipment();
    }

    /// <summary>
    /// The attributes are worked out with full HP and energy (the worn equipment was read just
    /// before, with LoadEquipmentRecord).
    /// </summary>
    public void InitPlayersData()
    {
        CalcPlayersAttr(ref currPlayer, true);
    }

    /// <summary>
    /// The model parts and the weapon skill (skill slot 0) follow the worn equipment (the skills'
    /// data starts loading).
    /// </summary>
    void RefreshEquipment()
    {
        string[] origion = new string[] { currPlayer.strOrigionWeapon, currPlayer.strOrigionHead, currPlayer.strOrigionCloth };
        currPlayer.elements.Clear();
        for (int i = 0; i < origion.Length; i++)
        {
            string model = Equipment[i] != null ? Equipment[i].strModel : origion[i];
            CharacterDownloader.ModifyCharacterElement(ref currPlayer.elements, model, Color.white, string.Empty);
        }
        Props weapon = Equipment[(int)EEquipmentType.EWeapon];
        int skill = weapon != null && weapon.iFirParm > 0 ? weapon.iFirParm : currPlayer.iOrigionSkill;
        if (currPlayer.hadSkills.Count > 0 && currPlayer.hadSkills[0].iId != skill)
        {
            currPlayer.hadSkills[0] = new SkillItem(skill, 0);
        }
        CurrSkillList = currPlayer.hadSkills;
        foreach (SkillItem s in CurrSkillList)
        {
            if (s.bigType != 1)
            {
                Control.skillManager.LoadSkillResData(s.iId, EAssetType.EPersonal);
            }
        }
    }

    /// <summary>
    /// Writes the whole record to PlayerPrefs. In a dungeon whose player is in the scene, the run is
    /// written too so the next start can continue it; it stays until the run ends (BackToTown).
    /// </summary>
    public void SaveAllPlayerData()
    {
        if (currRecord == null)
        {
            return;
        }
        PlayerPrefs.SetString(RecordId.IS_EXIST_RECORD, "1");
        PlayerPrefs.SetString(RecordId.LAST_EXIT_TIME, System.DateTime.Now.ToString("o"));
        currRecord.Save(currPlayer);
        PropsManager.SaveData();
        string equipment = string.Empty;
        foreach (Props p in Equipment)
        {
            if (p != null)
            {
                equipment += (equipment == string.Empty ? string.Empty : "|") + PropsManager.PropsToString(p);
            }
        }
        PlayerPrefs.SetString(KEY_EQUIPMENT, equipment);
        Control.chapterManager.SaveChapterState();
        Control.myGuideManager.SaveGuideState();
        StoreManager.SaveHadStore();
        AdGUI.SaveRecord();

        if (IsInFuben && ChapterManager.currChapter != null && currPlayerUnit != null && MySceneManager.currSceneLayout != null)
        {
            TempRecord.Save();
            LayerDetails layer = ChapterManager.currChapter.CurrLayerDetails;
            PlayerPrefs.SetString(RecordId.CONTINUE_SCENE_STATE, string.Format("{0}|{1}|{2}|{3}|1|{4}|{5}|{6}|{7}|{8}|{9}",
                ChapterManager.currChapter.Refid, layer.iLayerIndex, MySceneManager.currSceneLayout.iId, layer.iLayerId,
                currPlayerFightAttr.iCurrHp, ChapterManager.iCurrReliveTime, currPlayerUnit.IsDead ? 1 : 0,
                SceneLayout.curr_enter_battle_pos.x, SceneLayout.curr_enter_battle_pos.z,
                BossBornTrigger.boss != null && BossBornTrigger.boss.IsDead ? 1 : 0));
            Control.mySceneManager.SaveContinueLayerDetails();
        }
    }
    #endregion

    #region 场景
    /// <summary>
    /// Queues the player's spawn at pos; in town the record is saved, as a run has just ended.
    /// </summary>
    public void LoadScenePlayers(Vector3 pos, Vector3 dir)
    {
        MilitaryBornSync mbs = CreatePlayerBornSync();
        mbs.bornPos = pos;
        mbs.bornDir = dir;
        Control.assetManager.SetLocalPlayerAsset(mbs);
        if (!IsInFuben)
        {
            SaveAllPlayerData();
        }
    }

    /// <summary>
    /// Spawn data of the player: its model, parts and the attributes worked out for it.
    /// </summary>
    MilitaryBornSync CreatePlayerBornSync()
    {
        Player p = currPlayer;
        MilitaryBornSync m = new MilitaryBornSync();
        m.iRealId = p.iActorId;
        m.iBaseId = p.iActorId;
        m.strName = p.strName;
        m.strIcon = p.strPhoto;
        m.strModelName = p.strBaseModel;
        // The player's AI (its fights) is its model's, as its unit got when it was spawned.
        m.strAiScript = string.Format("{0}.ai", p.strBaseModel);
        m.bigType = EUnitType.EPlayer;
        m.iLevel = p.Level;
        m.fSize = p.fScale;
        m.elements = p.elements;
        m.skinColor = Color.white;
        m.iMaxHp = p.MaxHP;
        m.iMaxEnergy = p.MaxEnergy;
        m.fRecoveryHp = p.RecoveryHP;
        m.fRecoveryEnergy = p.RecoveryEnergy;
        m.iMaxAttack = p.MaxAttack;
        m.iMinAttack = p.MinAttack;
        m.iDefense = p.Defense;
        m.iMagic = p.Magic;
        m.fAttackInterval = p.AttackInterval;
        m.fMoveSpeed = p.MoveSpeed;
        m.iPenetrate = p.Penetrate;
        m.iDodge = p.Dodge;
        m.iCrit = p.Crit;
        m.iMitigationRating = p.MitigationRating;
        m.iMetallicityAttack = p.MetallicityAttack;
        m.iFireAttack = p.FireAttack;
        m.iAirresAttack = p.AirresAttack;
        m.iWoodAttack = p.WoodAttack;
        m.iSoilAttack = p.SoilAttack;
        m.iMetallicityDefense = p.MetallicityDefense;
        m.iFireDefense = p.FireDefense;
        m.iAirresDefense = p.AirresDefense;
        m.iWoodDefense = p.WoodDefense;
        m.iSoilDefense = p.SoilDefense;
        m.fCritHurtRate = p.CritHurtRate;
        m.iWeakness = p.Weakness;
        m.fWeaknessRate = p.WeaknessRate;
        m.iUpdateExperience = p.UpdateExperience;
        return m;
    }

    /// <summary>
    /// Gives the player's unit its skills (not the passive ones).
    /// </summary>
    public void InitFightSkillData()
    {
        for (int i = 0; i < CurrSkillList.Count; i++)
        {
            SkillItem s = CurrSkillList[i];
            if (s.bigType == 1)
            {
                continue;
            }
            SkillData d = new SkillData();
            d.iBaseSkillId = s.iId;
            d.iRealSkillId = s.iId;
            d.iLevel = 1;
            d.iPos = i;
            d.iCostEnergy = s.Comsume;
            d.fColdTime = s.fColdTime;
            d.skillType = s.smallType;
            FightManager.Instance.GetSkillRange(d.iBaseSkillId, ref d.fMinAttackRange, ref d.fMaxAttackRange);
            currPlayerUnit.AddSkillData(d);
        }
    }

    /// <summary>
    /// The scene is freed: the player's unit goes with it.
    /// </summary>
    public void FreeeScene()
    {
        currPlayerUnit = null;
        currPlayerGameObject = null;
        currPlayerPos = null;
        currPlayerFightAttr = null;
    }

    /// <summary>
    /// Relives the dead player with full HP and energy (the relive has been paid for), tells every
    /// listener of relives (the monsters' and traps' AI), and closes the relive screen; the next
    /// relive costs more.
    /// </summary>
    public void HandleRelivePlayer()
    {
        ChapterManager.iCurrReliveTime++;
        Control.guiManager.CloseGUI(GUIDef.GUI_ReliveGUI);
        if (currPlayerFightAttr == null)
        {
            return;
        }
        currPlayerFightAttr.SetAttribute(EnumAttrType.iCurrHp, currPlayerFightAttr.iMaxHp);
        currPlayerFightAttr.SetAttribute(EnumAttrType.iCurEnergy, currPlayerFightAttr.iMaxEnergy);
        currPlayerUnit.IsDead = false;
        currPlayerUnit.StandBy();
        foreach (DomeComponent c in DomeComponentMeta.GetListenComponent(typeof(DomeSceneUnitReliveEvent)))
        {
            ((DomeUnitReliveEvent)c).UnitRelive(currPlayerUnit, MySceneManager.sceneCore);
        }
    }

    /// <summary>
    /// Leaving a dungeon. A kept run (save) adds its gold to the record; a lost one takes off the
    /// equipment found in it, puts the player back to the level and experience it began with and
    /// takes the stat points of the lost levels (when those were spent, the talents are refunded).
    /// No run is left to continue.
    /// </summary>
    public void BackToTown(bool save)
    {
        if (save)
        {
            currRecord.ModifyGold(TempRecord.ToAddGold, S._("副本收获"));
        }
        else if (TempRecord.origionLevel > 0)
        {
            for (int i = 0; i < Equipment.Length; i++)
            {
                if (Equipment[i] != null && Equipment[i].isNewHarvest)
                {
                    Equipment[i] = null;
                }
            }
            currRecord.Statpoint -= GetLevelStatpoint(currPlayer.Level) - GetLevelStatpoint(TempRecord.origionLevel);
            currPlayer.Level = TempRecord.origionLevel;
            currPlayer.CurExperience = TempRecord.origionExp;
            currRecord.toShowGetStatpoint = TempRecord.origionGetShowStatpoint;
            if (currRecord.Statpoint < 0)
            {
                foreach (StatPoint p in AllStatPoint)
                {
                    p.CurrLevel = 0;
                }
                currRecord.Statpoint = GetLevelStatpoint(currPlayer.Level);
            }
        }
        TempRecord.Init();
        PlayerPrefs.SetString(RecordId.CONTINUE_SCENE_STATE, string.Empty);
        RefreshEquipment();
        CalcPlayersAttr(ref currPlayer, true);
    }
    #endregion

    #region 装备
    public static void LoadEquipmentIcon()
    {
        foreach (Props p in Equipment)
        {
            if (p != null && p.icon == null)
            {
                p.icon = Resource.GetIcon(p.strIcon, 60, 60);
            }
        }
    }

    public static void FreeEquipmentIcon()
    {
        foreach (Props p in Equipment)
        {
            if (p != null && p.icon != null)
            {
                Resource.FreeIcon(p.strIcon);
                p.icon = null;
            }
        }
    }

    /// <summary>
    /// Wears equipment from the bag in the slot of its small type; what was worn there goes back
    /// to the bag.
    /// </summary>
    public void EquipEquipment(Props props)
    {
        int slot = props.iSmallType;
        if (props.iBigType != EPropType.Equipment || slot < 0 || slot >= EQUIPMENT_COUNT)
        {
            return;
        }
        PropsManager.DelProp(props);
        Props old = Equipment[slot];
        if (old != null)
        {
            old.hadEquipment = false;
            PropsManager.HandleGetProps(old, false);
        }
        props.hadEquipment = true;
        Equipment[slot] = props;
        ChangeEquipment(props);
    }

    /// <summary>
    /// Takes off the equipment of a slot into the bag.
    /// </summary>
    public void DemountEquipment(int slot)
    {
        Props props = Equipment[slot];
        if (props == null)
        {
            return;
        }
        Equipment[slot] = null;
        props.hadEquipment = false;
        PropsManager.HandleGetProps(props, false);
        ChangeEquipment(props);
    }

    void ChangeEquipment(Props props)
    {
        RefreshEquipment();
        if (currPlayerUnit != null)
        {
            CharacterDownloader.ChangeCharacterElement(currPlayerUnit, currPlayerGameObject, currPlayer.elements);
        }
        CalcPlayersAttr(ref currPlayer, false);
        if (onEquipmentChange != null)
        {
            onEquipmentChange(props);
        }
    }
    #endregion

    #region 属性
    /// <summary>
    /// The attributes of the player's level (LevelUpData) with the worn equipment, before talents and skills.
    /// </summary>
    public void CalcPlayerAttrWithoutAddition(ref Player player)
    {
        LevelUpData d = GetLevelUpData(player.Level);
        if (d == null)
        {
            return;
        }
        player.MaxHP = d.iMaxHp; player.MaxEnergy = d.iMaxEnergy; player.MinAttack = d.iMinAttack;
        player.MaxAttack = d.iMaxAttack; player.Defense = d.iDefense; player.Magic = d.iMagic;
        player.Crit = d.iCrit; player.Dodge = d.iDodge; player.RecoveryHP = d.fRecoveryHp;
        player.RecoveryEnergy = d.fRecoveryEnergy; player.ExtraGold = d.iExtraGold; player.ExtraExp = d.iExtraExp;
        player.Penetrate = d.iPenetrate; player.Lucky = d.iLucky; player.CritHurtRate = d.fCritHurtRate;
        player.MoveSpeed = d.fMoveSpeed; player.MitigationRating = d.iMitigationRating;
        player.MetallicityAttack = d.iMetallicityAttack; player.FireAttack = d.iFireAttack; player.AirresAttack = d.iAirresAttack;
        player.WoodAttack = d.iWoodAttack; player.SoilAttack = d.iSoilAttack; player.MetallicityDefense = d.iMetallicityDefense;
        player.FireDefense = d.iFireDefense; player.AirresDefense = d.iAirresDefense; player.WoodDefense = d.iWoodDefense;
        player.SoilDefense = d.iSoilDefense;
        player.UpdateExperience = d.iUpdateExperience;
        player.AttackInterval = 0;
        player.Weakness = 0;
        // The same weakness damage as any unit (MilitaryBornSync.fWeaknessRate).
        player.WeaknessRate = 2000;
        Dictionary<EnumAttrType, int> attrChange = new Dictionary<EnumAttrType, int>();
        foreach (Props e in Equipment)
        {
            if (e != null)
            {
                CalcuEquipmentAttributeChange(ref attrChange, e, true);
            }
        }
        foreach (KeyValuePair<EnumAttrType, int> kv in attrChange)
        {
            SetValue(player, kv.Key, GetValue(player, kv.Key) + kv.Value);
        }
    }

    /// <summary>
    /// Adds (add) or takes away an equipment's main, assist and enchant attributes; each strengthen
    /// level raises the main ones by a tenth. Attack attributes are given as the min and max attack
    /// they raise.
    /// </summary>
    public void CalcuEquipmentAttributeChange(ref Dictionary<EnumAttrType, int> attrChange, Props equipment, bool add)
    {
        List<Attr> attrs = new List<Attr>();
        if (equipment.mainAttr != null) attrs.AddRange(equipment.mainAttr);
        int mainCount = attrs.Count;
        if (equipment.assistAttr != null) attrs.AddRange(equipment.assistAttr);
        if (equipment.enchantAttr != null) attrs.Add(equipment.enchantAttr);
        for (int i = 0; i < attrs.Count; i++)
        {
            Attr a = attrs[i];
            int value = i < mainCount ? a.iValue + a.iValue * equipment.StrengthenLevel / 10 : a.iValue;
            value = add ? value : -value;
            switch (a.Type)
            {
                case EnumAttrType.iAttack:
                case EnumAttrType.iAssistAttack:
                    AddChange(attrChange, EnumAttrType.iMinAttack, value);
                    AddChange(attrChange, EnumAttrType.iMaxAttack, value);
                    break;
                case EnumAttrType.iAssistMinAttack:
                    AddChange(attrChange, EnumAttrType.iMinAttack, value);
                    break;
                case EnumAttrType.iAssistMaxAttack:
                    AddChange(attrChange, EnumAttrType.iMaxAttack, value);
                    break;
                case EnumAttrType.iAssistDefense:
                    AddChange(attrChange, EnumAttrType.iDefense, value);
                    break;
                default:
                    AddChange(attrChange, a.Type, value);
                    break;
            }
        }
    }

    static void AddChange(Dictionary<EnumAttrType, int> attrChange, EnumAttrType type, int value)
    {
        int old;
        attrChange.TryGetValue(type, out old);
        attrChange[type] = old + value;
    }

    /// <summary>
    /// Adds each raised talent's value to its attribute, or raises the attribute by it per mille.
    /// </summary>
    public void CalcuStarPointAddition(ref Player player)
    {
        foreach (StatPoint p in AllStatPoint)
        {
            Affect(player, p.affectAttr, p.affectFlag, p.CurrAffectValue);
        }
    }

    /// <summary>
    /// The passive skills (big type 1) among skills raise their attributes the same way.
    /// </summary>
    public void CalcuSkillAddition(ref Player player, List<SkillItem> skills)
    {
        foreach (SkillItem s in skills)
        {
            BaseSkill b = Control.skillManager.GetBaseSkill(s.iId);
            if (b != null && b.bigType == 1)
            {
                Affect(player, b.affectAttr, b.affectFlag, b.iAffectValue);
            }
        }
    }

    static void Affect(Player player, EnumAttrType type, EAffectType flag, int value)
    {
        if (value == 0)
        {
            return;
        }
        int old = GetValue(player, type);
        SetValue(player, type, flag == EAffectType.EAdd ? old + value : old + old * value / 1000);
    }

    /// <summary>
    /// Player.GetAttr plus the attributes it leaves out.
    /// </summary>
    static int GetValue(Player player, EnumAttrType type)
    {
        switch (type)
        {
            case EnumAttrType.fRecoveryHp: return player.RecoveryHP;
            case EnumAttrType.fRecEnergy: return player.RecoveryEnergy;
            case EnumAttrType.fMoveSpeed: return player.MoveSpeed;
            case EnumAttrType.fAttackInterval: return player.AttackInterval;
            case EnumAttrType.fCritHurtRate: return player.CritHurtRate;
            default: return player.GetAttr(type);
        }
    }

    static void SetValue(Player player, EnumAttrType type, int value)
    {
        switch (type)
        {
            case EnumAttrType.fRecoveryHp: player.RecoveryHP = value; break;
            case EnumAttrType.fRecEnergy: player.RecoveryEnergy = value; break;
            case EnumAttrType.fMoveSpeed: player.MoveSpeed = value; break;
            case EnumAttrType.fAttackInterval: player.AttackInterval = value; break;
            case EnumAttrType.fCritHurtRate: player.CritHurtRate = value; break;
            default: player.SetAttr(type, value); break;
        }
    }

    /// <summary>
    /// All the player's attributes: level, worn equipment, talents, passive skills. For the current
    /// player they pass to its unit, with the bonuses of the effects it holds; fill sets HP and
    /// energy to full, otherwise they keep their values within the new maximums.
    /// </summary>
    public void CalcPlayersAttr(ref Player player, bool fill)
    {
        CalcPlayerAttrWithoutAddition(ref player);
        CalcuStarPointAddition(ref player);
        CalcuSkillAddition(ref player, player.hadSkills);

        if (player != currPlayer || currPlayerUnit == null || currPlayerFightAttr == null)
        {
            return;
        }
        int hp = currPlayerFightAttr.iCurrHp;
        int energy = currPlayerFightAttr.iCurrEnergy;
        MilitaryBornSync.SetUnitData(ref currPlayerUnit, CreatePlayerBornSync());
        currPlayerFightAttr.RestoreAttrBonus();
        currPlayerUnit.ModifyComponent();
        if (!fill)
        {
            currPlayerFightAttr.iCurrHp = Mathf.Min(hp, currPlayerFightAttr.iMaxHp);
            currPlayerFightAttr.iCurrEnergy = Mathf.Min(energy, currPlayerFightAttr.iMaxEnergy);
        }
    }

    /// <summary>
    /// Experience for the player: each level whose experience is reached is gained (until the
    /// table's last level), with full HP, new stat points to show and the level-up guide.
    /// </summary>
    public void AddExperience(int exp)
    {
        if (exp <= 0 || currPlayer == null)
        {
            return;
        }
        int levels = 0;
        currPlayer.CurExperience += exp;
        LevelUpData d = GetLevelUpData(currPlayer.Level);
        while (d != null && GetLevelUpData(currPlayer.Level + 1) != null && currPlayer.CurExperience >= d.iUpdateExperience)
        {
            currPlayer.CurExperience -= d.iUpdateExperience;
            currPlayer.Level++;
            levels++;
            d = GetLevelUpData(currPlayer.Level);
            if (d.iStatpoint > 0)
            {
                currRecord.Statpoint += d.iStatpoint;
                currRecord.toShowGetStatpoint = true;
            }
        }
        if (IsInFuben)
        {
            TempRecord.AddExp(exp, levels);
        }
        if (levels > 0)
        {
            CalcPlayersAttr(ref currPlayer, true);
            Control.audioManager.PlaySound("ui/sg_yx_shengji");
            Control.mainGUI.CheckStatpointState();
            Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.ELevelUp, currPlayer.Level.ToString());
        }
    }
    #endregion
}
