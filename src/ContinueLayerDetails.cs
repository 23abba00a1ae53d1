using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 继承的关卡数据: the dungeon layer a run was left in, read back by
/// MySceneManager.LoadContinueLayerDetails and built again from its units.
/// </summary>
public class ContinueLayerDetails : LayerDetails
{
    /// <summary>The chapter: (chapterId &lt;&lt; 32) + mode.</summary>
    public long refid;
    public int iDungeonId;
    public int iHp;
    public int iReliveTime;
    public bool dungeon_active;
    public bool isDeath;
    public bool isBossDeath;
    public Vector3 curr_target_dir;
    public Vector3 bornPos;
    public List<ContinueUnitDetails> units = new List<ContinueUnitDetails>();

    /// <summary>
    /// "x,y,z"; anything else leaves the position at zero.
    /// </summary>
    public void InitBornPos(string info)
    {
        string[] v = info.Split(',');
        if (v.Length < 3)
        {
            return;
        }
        bornPos = new Vector3(float.Parse(v[0]), float.Parse(v[1]), float.Parse(v[2]));
    }

    /// <summary>
    /// Units joined by '|', each "x,y,type" with an optional "#values".
    /// </summary>
    public void InitSceneUnitList(string info)
    {
        units.Clear();
        if (info == null || info == string.Empty)
        {
            return;
        }
        foreach (string unit in info.Split('|'))
        {
            string[] parts = unit.Split('#');
            string[] v = parts[0].Split(',');
            ContinueUnitDetails details = new ContinueUnitDetails();
            details.point = new Vector2(float.Parse(v[0]), float.Parse(v[1]));
            details.iType = int.Parse(v[2]);
            details.parms = parts.Length > 1 ? parts[1].Split(',') : new string[0];
            units.Add(details);
        }
    }
}
