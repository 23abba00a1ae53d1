using System.Collections.Generic;
using ComponentEngine;

/// <summary>
/// 技能管理: the skill table, the visual table, and loading the skill data (Skill assets, handed
/// to FightManager) through AssetManager. Skill bundles are named by the skill id under
/// Resource.SKILL_DIR; the visuals' effect bundles lie under Resource.EFFECT_DIR (VisualManager
/// loads them when they play; the common ones are loaded ahead).
/// </summary>
public class SkillManager
{
    private Dictionary<int, BaseSkill> allBaseSkill = new Dictionary<int, BaseSkill>();
    private Dictionary<int, VisualEffect> allVisual = new Dictionary<int, VisualEffect>();
    /// <summary>Effect bundles every dungeon needs, and whether they were asked for.</summary>
    private List<string> commonVisual = new List<string>();
    private bool hadLoadCommonVisual;

    /// <summary>Skills asked for, with the lifetime group they were asked in.</summary>
    private Dictionary<int, EAssetType> requestSkill = new Dictionary<int, EAssetType>();

    /// <summary>
    /// ti_jineng.dat: short n; n × {int id, string name, string icon, byte bigType, byte smallType,
    /// int costEnergy, float coldTime, byte affectAttr, byte affectFlag, int affectValue}.
    /// ti_texiao.dat: short n; n × {int id, string asset, string binding, float start, float time,
    /// byte common(1)}.
    /// </summary>
    public void LoadSkillInfosFromDat()
    {
        allBaseSkill.Clear();
        FileIO file = new FileIO("ti_jineng.dat", true);
        if (file.CheckFile())
        {
            int size = file.GetShort();
            for (int i = 0; i < size; i++)
            {
                BaseSkill b = new BaseSkill();
                b.iId = file.GetInt();
                b.strName = file.GetString();
                b.strIcon = file.GetString();
                b.bigType = file.GetByte();
                b.smallType = file.GetByte();
                b.iCostEnergy = file.GetInt();
                b.fColdTime = file.GetFloat();
                b.affectAttr = (EnumAttrType)file.GetByte();
                b.affectFlag = (EAffectType)file.GetByte();
                b.iAffectValue = file.GetInt();
                allBaseSkill[b.iId] = b;
            }
        }
        file.Close();

        allVisual.Clear();
        commonVisual.Clear();
        file = new FileIO("ti_texiao.dat", true);
        if (file.CheckFile())
        {
            int size = file.GetShort();
            for (int i = 0; i < size; i++)
            {
                int id = file.GetInt();
                VisualEffect v = new VisualEffect(file.GetString());
                v.asset = v.name;
                v.binding = file.GetString();
                v.start_point = file.GetFloat();
                v.valid_time = file.GetFloat();
                allVisual[id] = v;
                if (file.GetByte() == 1)
                {
                    commonVisual.Add(v.asset);
                }
            }
        }
        file.Close();
    }

    public BaseSkill GetBaseSkill(int id)
    {
        BaseSkill b;
        allBaseSkill.TryGetValue(id, out b);
        return b;
    }

    /// <summary>
    /// A copy of the visual of a table id, or null when the id has none.
    /// </summary>
    public VisualEffect GetVisualEffect(int id)
    {
        VisualEffect v;
        return allVisual.TryGetValue(id, out v) ? new VisualEffect(v) : null;
    }

    /// <summary>
    /// Loads the effect bundles every dungeon shares, once; they stay loaded across scenes.
    /// </summary>
    public void LoadCommonVisual()
    {
        if (hadLoadCommonVisual)
        {
            return;
        }
        hadLoadCommonVisual = true;
        foreach (string asset in commonVisual)
        {
            Control.assetManager.LoadAsset(new VisualRequest(asset, EAssetType.ECommon), Resource.EFFECT_DIR);
        }
    }

    /// <summary>
    /// Asks for a skill's data bundle once; FinishLoadSkillResData receives it. The player's skills
    /// use EPersonal (kept across scenes), a scene's units ENormal.
    /// </summary>
    public void LoadSkillResData(int skillId, EAssetType type)
    {
        if (requestSkill.ContainsKey(skillId))
        {
            return;
        }
        requestSkill.Add(skillId, type);
        Control.assetManager.LoadAsset(new SkillRequest(skillId.ToString(), type), Resource.SKILL_DIR);
    }

    public void FinishLoadSkillResData(int skillId, Skill skill, EAssetType type)
    {
        FightManager.Instance.AddSkill(skillId, skill);
    }

    /// <summary>
    /// A scene ends: the skills asked for it (ENormal) are forgotten, as AssetManager frees their
    /// bundles, so the next scene asks again; the player's (EPersonal) stay.
    /// </summary>
    public void FreeSkillDatas()
    {
        List<int> ids = new List<int>();
        foreach (KeyValuePair<int, EAssetType> kv in requestSkill)
        {
            if (kv.Value == EAssetType.ENormal)
            {
                ids.Add(kv.Key);
            }
        }
        foreach (int id in ids)
        {
            requestSkill.Remove(id);
        }
    }
}
