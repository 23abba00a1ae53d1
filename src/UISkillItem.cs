using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skill page of the bag: the skills the player has, and the talents with the free stat points.
/// A point spent on a talent raises its level, and the player's values are worked out again.
/// </summary>
public class UISkillItem : UIBaseItem
{
    private UILayoutGroup skillLayout;
    private UILayoutGroup statPointLayout;
    private Text txt_statpoint;
    private List<string> skillIcons = new List<string>();

    public UISkillItem(IGUI gui, Transform trans)
        : base(gui, trans)
    {
        skillLayout = GameTools.GetComponent<UILayoutGroup>(trans, "Skill_List");
        statPointLayout = GameTools.GetComponent<UILayoutGroup>(trans, "StatPoint_List");
        txt_statpoint = GameTools.GetComponent<Text>(trans, "Txt_tianfudian");
    }

    /// <summary>
    /// Builds both lists each time the page is shown.
    /// </summary>
    public override void Active()
    {
        Free();
        for (int i = 0; i < PlayerManager.CurrSkillList.Count; i++)
        {
            SkillItem skill = PlayerManager.CurrSkillList[i];
            Transform item = skillLayout.AddItem().transform;
            GameTools.GetComponent<RawImage>(item, "RImg_icon").texture = Resource.GetIcon(skill.strIcon, 60, 60);
            GameTools.GetComponent<Text>(item, "Txt_xiaohao").text = skill.Comsume.ToString();
            skillIcons.Add(skill.strIcon);
        }
        ModifyStatPoint();
    }

    void ModifyStatPoint()
    {
        statPointLayout.ClearAllItem();
        txt_statpoint.text = PlayerManager.currRecord.Statpoint.ToString();
        for (int i = 0; i < PlayerManager.AllStatPoint.Count; i++)
        {
            StatPoint point = PlayerManager.AllStatPoint[i];
            Transform item = statPointLayout.AddItem().transform;
            GameTools.GetComponent<Text>(item, "Txt_mingcheng").text = point.strName;
            GameTools.GetComponent<Text>(item, "Txt_dengji").text = string.Format("{0}/{1}", point.CurrLevel, point.iMaxLevel);
            GameTools.GetComponent<Text>(item, "Txt_miaoshu").text = point.strDes;
            Button btn_add = GameTools.GetComponent<Button>(item, "Btn_jiadian");
            btn_add.gameObject.SetActive(CanAddPoint(point));
            btn_add.onClick.AddListener(() => AddPoint(point));
        }
    }

    /// <summary>
    /// A talent takes points from its start level on, up to its last level, while points are free.
    /// </summary>
    bool CanAddPoint(StatPoint point)
    {
        return PlayerManager.currRecord.Statpoint >= point.iAddPoint
            && point.CurrLevel < point.iMaxLevel
            && PlayerManager.currPlayer.Level >= point.iStartLevel;
    }

    void AddPoint(StatPoint point)
    {
        if (!CanAddPoint(point))
        {
            return;
        }
        Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
        PlayerManager.currRecord.Statpoint -= point.iAddPoint;
        point.CurrLevel++;
        Control.playerManager.CalcPlayersAttr(ref PlayerManager.currPlayer, false);
        // The equipment page shows the new values when it is shown again.
        ((PackageGUI)uiLayout).ModifyEquipmentItemAttr();
        ModifyStatPoint();
    }

    public override void Free()
    {
        skillLayout.ClearAllItem();
        statPointLayout.ClearAllItem();
        for (int i = 0; i < skillIcons.Count; i++)
        {
            Resource.FreeIcon(skillIcons[i]);
        }
        skillIcons.Clear();
    }
}
