using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 玩家存档: money, first-charge awards and the stat points of the player, kept in PlayerPrefs
/// together with the player's level, experience and skills.
/// </summary>
public class Record
{
    /// <summary>"gold,diamond,firGain,firGet,dailyGain,dailyGet,showStatpoint,level,exp,statpoint".</summary>
    public const string KEY_RECORD = "PLAYER_RECORD";
    /// <summary>The player's skills: "skillId|skillId…".</summary>
    public const string KEY_SKILL = "PLAYER_SKILL";
    /// <summary>Talent levels: "statpointId,level|…".</summary>
    public const string KEY_STATPOINT = "PLAYER_STATPOINT";

    public delegate void OnMoneyChanged(int gold, int diamond);
    /// <summary>Gold or diamonds changed.</summary>
    public static OnMoneyChanged onMoneyChanged;

    /// <summary>
    /// Key of the scrambled money fields; see Gold.
    /// </summary>
    private int RandomValue;
    private int iGold;
    private int iDiamond;

    public bool hadGainFirChargeAward;          //已获得首充奖励资格
    public bool hadGetFirChargeAward;           //已领取首充奖励
    public bool hadGainDailyFirChargeAward;     //已获得每日首充奖励资格
    public bool hadGetDailyFirChargeAward;      //已领取每日首充奖励

    /// <summary>
    /// New stat points are waiting to be seen on the skill tab.
    /// </summary>
    public bool toShowGetStatpoint { get; set; }

    public Record(int gold, int diamond)
    {
        // Drawn before the money is set, as Player does with its stats.
        RandomValue = Random.Range(1, int.MaxValue);
        Gold = gold;
        Diamond = diamond;
    }

    /// <summary>
    /// Stored as value XOR key, so the plain number never sits in memory.
    /// </summary>
    public int Gold
    {
        get { return iGold ^ RandomValue; }
        private set { iGold = value ^ RandomValue; }
    }

    public int Diamond
    {
        get { return iDiamond ^ RandomValue; }
        private set { iDiamond = value ^ RandomValue; }
    }

    /// <summary>
    /// Adds (or with a negative n spends) gold, never below 0; reason goes to the statistics.
    /// </summary>
    public void ModifyGold(int n, string reason)
    {
        Gold = Mathf.Max(0, Gold + n);
        Report(n, (int)EComsumeType.EGold, reason);
    }

    public void ModifyDiamond(int n, string reason)
    {
        Diamond = Mathf.Max(0, Diamond + n);
        Report(n, (int)EComsumeType.EDiamond, reason);
    }

    void Report(int n, int type, string reason)
    {
        if (n > 0)
        {
            Statistics.OnReward(n, string.Format("{0}:{1}", CommonTexture.EconomicName[type], reason));
        }
        else if (n < 0)
        {
            Statistics.UseItem(string.Format("{0}:{1}", CommonTexture.EconomicName[type], reason), -n);
        }
        if (onMoneyChanged != null)
        {
            onMoneyChanged(Gold, Diamond);
        }
    }

    #region 首充
    /// <summary>
    /// A finished purchase: the first one ever also gives its store's first-charge goods, the
    /// first one of a day the daily goods.
    /// </summary>
    public void CheckFirCharge(StoreData store)
    {
        if (!hadGainFirChargeAward)
        {
            hadGainFirChargeAward = hadGetFirChargeAward = true;
            GiveGoods(store.firChargeAward);
        }
        if (!hadGainDailyFirChargeAward)
        {
            hadGainDailyFirChargeAward = hadGetDailyFirChargeAward = true;
            GiveGoods(store.dailyFirChargeAward);
        }
    }

    static void GiveGoods(List<Props> goods)
    {
        foreach (Props p in goods)
        {
            PropsManager.HandleGetProps(p.iTempleteId, p.iCurrStack, false, S._("首充奖励"));
        }
    }
    #endregion

    #region 天赋点
    /// <summary>
    /// Points spent on the talents of a group (StatPoint.affectSkillType).
    /// </summary>
    public int GetUseStatpoint(byte group)
    {
        int used = 0;
        foreach (StatPoint p in PlayerManager.AllStatPoint)
        {
            if (p.affectSkillType == group)
            {
                used += p.CurrLevel * p.iAddPoint;
            }
        }
        return used;
    }

    /// <summary>
    /// Stat points not spent yet; each level reached gives its LevelUpData.iStatpoint.
    /// </summary>
    public int Statpoint { get; set; }
    #endregion

    #region 存取
    public void Save(Player player)
    {
        PlayerPrefs.SetString(KEY_RECORD, string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}", Gold, Diamond,
            hadGainFirChargeAward ? 1 : 0, hadGetFirChargeAward ? 1 : 0, hadGainDailyFirChargeAward ? 1 : 0, hadGetDailyFirChargeAward ? 1 : 0,
            toShowGetStatpoint ? 1 : 0, player.Level, player.CurExperience, Statpoint));
        string skills = string.Empty;
        foreach (SkillItem s in player.hadSkills)
        {
            skills += (skills == string.Empty ? string.Empty : "|") + s.iId;
        }
        PlayerPrefs.SetString(KEY_SKILL, skills);
        string points = string.Empty;
        foreach (StatPoint p in PlayerManager.AllStatPoint)
        {
            points += (points == string.Empty ? string.Empty : "|") + p.iId + "," + p.CurrLevel;
        }
        PlayerPrefs.SetString(KEY_STATPOINT, points);
    }

    /// <summary>
    /// Reads the record written by Save into a new Record and the player (the talent levels are
    /// read with the talent table, PlayerManager.LoadPlayerData). The daily first-charge award
    /// starts again on a new day.
    /// </summary>
    public static Record Load(Player player)
    {
        string[] v = PlayerPrefs.GetString(KEY_RECORD).Split(',');
        Record record = new Record(int.Parse(v[0]), int.Parse(v[1]));
        record.hadGainFirChargeAward = v[2] == "1";
        record.hadGetFirChargeAward = v[3] == "1";
        record.hadGainDailyFirChargeAward = v[4] == "1" && Control.sameDay;
        record.hadGetDailyFirChargeAward = v[5] == "1" && Control.sameDay;
        record.toShowGetStatpoint = v[6] == "1";
        player.Level = int.Parse(v[7]);
        player.CurExperience = int.Parse(v[8]);
        record.Statpoint = int.Parse(v[9]);

        int[] skills = PropsManager.ParseInts(PlayerPrefs.GetString(KEY_SKILL));
        if (skills != null)
        {
            player.hadSkills.Clear();
            for (int i = 0; i < skills.Length; i++)
            {
                player.hadSkills.Add(new SkillItem(skills[i], (byte)i));
            }
        }
        return record;
    }
    #endregion
}
