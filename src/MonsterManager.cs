using System.Collections.Generic;
using UnityEngine;
using ComponentEngine;

/// <summary>
/// 怪物管理: the monster table, the spawn data of a monster and what a killed one gives.
/// </summary>
public class MonsterManager
{
    private Dictionary<int, BaseMonster> allMonster = new Dictionary<int, BaseMonster>();

    /// <summary>
    /// ti_guaiwu.dat: short n; n × {int id, string name, string icon, string model, byte smallType,
    /// int level, int hp, int energy, int minAttack, int maxAttack, int defense, int attackInterval,
    /// int moveSpeed, float size, float alertRange, string skills "id|id", int dropGold, int dropExp,
    /// string dropProps "templateId,count,rate|…" ("-1" for none)}.
    /// </summary>
    public void LoadAllMonsterFromDat()
    {
        allMonster.Clear();
        FileIO file = new FileIO("ti_guaiwu.dat", true);
        if (file.CheckFile())
        {
            int size = file.GetShort();
            for (int i = 0; i < size; i++)
            {
                BaseMonster m = new BaseMonster();
                m.iId = file.GetInt();
                m.strName = file.GetString();
                m.strIcon = file.GetString();
                m.strModel = file.GetString();
                m.bSmallType = file.GetByte();
                m.iLevel = file.GetInt();
                m.iMaxHp = file.GetInt();
                m.iMaxEnergy = file.GetInt();
                m.iMinAttack = file.GetInt();
                m.iMaxAttack = file.GetInt();
                m.iDefense = file.GetInt();
                m.fAttackInterval = file.GetInt();
                m.fMoveSpeed = file.GetInt();
                m.fSize = file.GetFloat();
                m.fAlertRange = file.GetFloat();
                m.skills = PropsManager.ParseInts(file.GetString());
                m.iDropGold = file.GetInt();
                m.iDropExp = file.GetInt();
                string drops = file.GetString();
                List<int[]> list = new List<int[]>();
                if (drops != "-1" && drops != string.Empty)
                {
                    foreach (string drop in drops.Split('|'))
                    {
                        list.Add(PropsManager.ParseInts(drop.Replace(',', '|')));
                    }
                }
                m.dropProps = list.ToArray();
                allMonster[m.iId] = m;
            }
        }
        file.Close();
    }

    /// <summary>
    /// Spawn data of a monster of the table (stats, skills, model), to be queued with
    /// AssetManager; null for an unknown id. Its skill bundles are asked to load for the scene.
    /// </summary>
    public MilitaryBornSync CreateMonsterBornSync(int baseId, int realId, Vector3 pos, Vector3 dir)
    {
        BaseMonster m;
        if (!allMonster.TryGetValue(baseId, out m))
        {
            return null;
        }
        MilitaryBornSync mbs = new MilitaryBornSync();
        mbs.iRealId = realId;
        mbs.iBaseId = m.iId;
        mbs.strName = m.strName;
        mbs.strIcon = m.strIcon;
        mbs.strModelName = m.strModel;
        mbs.bigType = EUnitType.EMonster;
        mbs.smallType = m.bSmallType;
        mbs.iCamp = 1;
        mbs.iLevel = m.iLevel;
        mbs.bornPos = pos;
        mbs.bornDir = dir;
        mbs.fSize = m.fSize;
        mbs.fAlbertRange = m.fAlertRange;
        mbs.strAiScript = string.Format("{0}.ai", m.strModel);
        mbs.iMaxHp = m.iMaxHp;
        mbs.iMaxEnergy = m.iMaxEnergy;
        mbs.iMinAttack = m.iMinAttack;
        mbs.iMaxAttack = m.iMaxAttack;
        mbs.iDefense = m.iDefense;
        mbs.fAttackInterval = m.fAttackInterval;
        mbs.fMoveSpeed = m.fMoveSpeed;
        mbs.skills = m.skills;
        mbs.iDropGold = m.iDropGold;
        mbs.iDropExp = m.iDropExp;
        if (m.skills != null)
        {
            foreach (int skill in m.skills)
            {
                Control.skillManager.LoadSkillResData(skill, EAssetType.ENormal);
            }
        }
        return mbs;
    }

    /// <summary>
    /// A monster died at pos: its gold and experience (raised by the player's extra gold and
    /// experience, per mille) and each prop whose rate (raised by luck) comes up, flying from pos.
    /// </summary>
    public void ProduceAward(int baseId, Vector3 pos)
    {
        BaseMonster m;
        if (!allMonster.TryGetValue(baseId, out m))
        {
            return;
        }
        Player player = PlayerManager.currPlayer;
        PropsManager.HandleGetProps((int)EComsumeType.EGold, m.iDropGold * (1000 + player.ExtraGold) / 1000, false, S._("击杀"));
        Control.playerManager.AddExperience(m.iDropExp * (1000 + player.ExtraExp) / 1000);
        foreach (int[] drop in m.dropProps)
        {
            if (Random.Range(0, 1000) >= drop[2] * (1000 + player.Lucky) / 1000)
            {
                continue;
            }
            Props prop = PropsManager.CreateProps(drop[0], drop[1]);
            if (prop == null)
            {
                continue;
            }
            Control.mainGUI.AppendGainProp(pos, prop);
            PropsManager.HandleGetProps(prop, true, S._("击杀"));
        }
    }
}
