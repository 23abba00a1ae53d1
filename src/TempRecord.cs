using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 本次副本的收获: what the current dungeon run has given so far, and the player's state when it
/// began. Experience and levels count at once; the gold waits here until the run is kept
/// (PlayerManager.BackToTown), and a lost run goes back to the state it began with.
/// </summary>
public static class TempRecord
{
    /// <summary>"exp,level,gold,origionLevel,origionExp,origionShowStatpoint|runeId,count;…".</summary>
    public const string KEY_TEMP_RECORD = "TEMP_RECORD";

    public delegate void OnTempValueChange();
    public static OnTempValueChange onTempValueChange;

    public static int ToAddExp;
    public static int ToAddLevel;
    public static int ToAddGold;
    /// <summary>Runes picked up: runeId → count.</summary>
    public static Dictionary<int, int> toAddRune = new Dictionary<int, int>();

    public static int origionLevel;
    public static int origionExp;
    public static bool origionGetShowStatpoint;

    /// <summary>
    /// A run begins: nothing gained yet, and the player's state is kept to go back to.
    /// </summary>
    public static void Init()
    {
        ToAddExp = 0;
        ToAddLevel = 0;
        ToAddGold = 0;
        toAddRune.Clear();
        origionLevel = PlayerManager.currPlayer.Level;
        origionExp = PlayerManager.currPlayer.CurExperience;
        origionGetShowStatpoint = PlayerManager.currRecord.toShowGetStatpoint;
        Changed();
    }

    public static void AddGold(int gold)
    {
        ToAddGold += gold;
        Changed();
    }

    public static void AddExp(int exp, int levels)
    {
        ToAddExp += exp;
        ToAddLevel += levels;
        Changed();
    }

    public static void AddRune(int runeId)
    {
        int count;
        toAddRune.TryGetValue(runeId, out count);
        toAddRune[runeId] = count + 1;
        Changed();
    }

    static void Changed()
    {
        if (onTempValueChange != null)
        {
            onTempValueChange();
        }
    }

    public static void Save()
    {
        string runes = string.Empty;
        foreach (KeyValuePair<int, int> kv in toAddRune)
        {
            runes += (runes == string.Empty ? string.Empty : ";") + kv.Key + "," + kv.Value;
        }
        PlayerPrefs.SetString(KEY_TEMP_RECORD, string.Format("{0},{1},{2},{3},{4},{5}|{6}", ToAddExp, ToAddLevel, ToAddGold,
            origionLevel, origionExp, origionGetShowStatpoint ? 1 : 0, runes));
    }

    /// <summary>
    /// Reads back the run left unfinished; nothing saved leaves the values as they are.
    /// </summary>
    public static void Load()
    {
        string[] parts = PlayerPrefs.GetString(KEY_TEMP_RECORD).Split('|');
        if (parts.Length < 2)
        {
            return;
        }
        string[] v = parts[0].Split(',');
        ToAddExp = int.Parse(v[0]);
        ToAddLevel = int.Parse(v[1]);
        ToAddGold = int.Parse(v[2]);
        origionLevel = int.Parse(v[3]);
        origionExp = int.Parse(v[4]);
        origionGetShowStatpoint = v[5] == "1";
        toAddRune.Clear();
        if (parts[1] != string.Empty)
        {
            foreach (string rune in parts[1].Split(';'))
            {
                string[] kv = rune.Split(',');
                toAddRune[int.Parse(kv[0])] = int.Parse(kv[1]);
            }
        }
    }
}
