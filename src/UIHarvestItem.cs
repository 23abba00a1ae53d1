/*
 * Builds the run-results screen: gained experience, levels and gold from TempRecord, rune rewards,
 * and a scrolling list of harvested props. The constructor sets labels, fills the totals and
 * subscribes to TempRecord and PropsManager events. Active builds the rune and prop lists on its
 * first call only, and Free removes both subscriptions. The totals refresh whenever TempRecord
 * reports a change, and a prop reported through PropsManager.onDSProps is dropped from the list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIHarvestItem : UIBaseItem
{
    Text txt_exp;
    Text txt_level;
    Text txt_gold;
    Button btn_harvest;
    Button btn_handbook;
    Button btn_backToTown;
    UILayoutGroup runeGroup;
    List<UIRuneItem> runeItems;
    List<Props> harvestList;
    List<UIHarvestPropItem> harvestPropList;
    UIMultiScroller uiMultiScroller;
    bool hadInit = false;
    /// <summary>
    /// back_to_town decides whether the return button is shown.
    /// </summary>
    public UIHarvestItem(IGUI gui, Transform trans,bool back_to_town) : base(gui, trans)
    {
        GameTools.GetComponent<Text>(trans, UI_NAME.Txt_juese).text = S._("角色");
        GameTools.GetComponent<Text>(trans, UI_NAME.Txt_fuwen).text = S._("符文");
        GameTools.GetComponent<Text>(trans, UI_NAME.Txt_zhanlipin).text = S._("本次战利品");
        GameTools.GetComponent<Text>(trans, UI_NAME.Txt_huichengmiaoshu).text = S._("使用回城卷轴回到主城可以保留的物品");
        GameTools.GetComponent<Text>(trans, UI_NAME.Txt_jingyanzengjia).text = S._("经验增加");
        GameTools.GetComponent<Text>(trans, UI_NAME.Txt_dengjizengjia).text = S._("等级增加");
        GameTools.GetComponent<Text>(trans, UI_NAME.Txt_huangjinzengjia).text = S._("黄金增加");

        txt_exp = GameTools.GetComponent<Text>(trans, UI_NAME.Txt_jingyanshuzhi);
        txt_exp.text = TempRecord.ToAddExp.ToString();
        txt_level = GameTools.GetComponent<Text>(trans, UI_NAME.Txt_dengjishuzhi);
        txt_level.text = TempRecord.ToAddLevel.ToString();
        txt_gold = GameTools.GetComponent<Text>(trans, UI_NAME.Txt_huangjinshuzhi);
        txt_gold.text = TempRecord.ToAddGold.ToString();
        TempRecord.onTempValueChange += OnTempValueChange;
        btn_backToTown = GameTools.GetComponent<Button>(trans, UI_NAME.Btn_fanhui);
        btn_backToTown.GetComponentInChildren<Text>().text = S._("返回主城");
        btn_backToTown.onClick.RemoveAllListeners();
        // Returning uses up one item of template BackToTownQuestion.iTemplate before changing
        // scene.
        btn_backToTown.onClick.AddListener(() => {
            Control.audioManager.PlaySound("ui/yx_anniu", 0);
            PropsManager.HandleUsePropsByTemplateId(BackToTownQuestion.iTemplate, 1);
            Control.mySceneManager.BackToTown(true);
        });
        btn_backToTown.gameObject.SetActive(back_to_town);
        btn_harvest = GameTools.GetComponent<Button>(trans, UI_NAME.Btn_shouhuo);
        // The harvest and handbook buttons stay hidden on this screen.
        btn_harvest.gameObject.SetActive(false);
        btn_handbook = GameTools.GetComponent<Button>(trans, UI_NAME.Btn_tujian);
        btn_handbook.gameObject.SetActive(false);
        runeGroup = GameTools.GetComponent<UILayoutGroup>(trans, UI_NAME.Rune_List);
        uiMultiScroller = GameTools.GetComponent<UIMultiScroller>(trans, UI_NAME.Props_List);
        uiMultiScroller.onAddItem = AddItem;

        PropsManager.onDSProps += OnDsProp;
    }

    public override void Active()
    {
        base.Active();
        // The lists are built once; later activations only show the existing content.
        if(!hadInit)
        {
            runeItems = new List<UIRuneItem>();
            if (TempRecord.toAddRune.Count > 0)
            {
                int runeid = 0;
                UIRuneItem item = null;
                Rune rune = null;
                // Each entry maps a rune id to the value passed to Modify; ids that ChapterManager
                // does not know are skipped.
                foreach (var pair in TempRecord.toAddRune)
                {
                    runeid = pair.Key;
                    rune = ChapterManager.GetRune(runeid);
                    if (rune == null)
                        continue;
                    item = new UIRuneItem(runeGroup.AddItem().transform);
                    item.Modify(rune.strBgIcon, rune.strIcon, pair.Value);
                    runeItems.Add(item);
                }
            }

            harvestList = PropsManager.GetAllHarvest();
            harvestPropList = new List<UIHarvestPropItem>();
            if (harvestList != null && harvestList.Count > 0)
            {
                // Each index is handed to the scroller, whose onAddItem callback, AddItem, builds
                // the cell for it.
                for(int i=0;i<harvestList.Count;i++)
                {
                    uiMultiScroller.AddItem(i);
                }
            }
            hadInit = true;
        }
    }

    /// <summary>
    /// Builds the cell for item.Index, loading the prop's 60 by 60 icon on first use and caching it
    /// on the prop. The quality sprite is looked up by the integer value of Quality.
    /// </summary>
    void AddItem(UIMultiScrollItem item)
    {
        UIHarvestPropItem uiHarvestPropItem = new UIHarvestPropItem(uiLayout, item.trans);
        if(harvestList[item.Index].icon == null)
            harvestList[item.Index].icon = Resource.GetIcon(harvestList[item.Index].strIcon, 60, 60);
        uiHarvestPropItem.SetIcon(harvestList[item.Index].icon);
        uiHarvestPropItem.SetQualityIcon(CommonTexture.QualityIcon[(int)harvestList[item.Index].Quality]);
        uiHarvestPropItem.SetNumber(harvestList[item.Index].iCurrStack);

        harvestPropList.Add(uiHarvestPropItem);
    }

    /// <summary>
    /// Removes the prop from the data list, the cell list and the scroller at the same index, so
    /// all three must stay in the same order; a prop not in the list is ignored.
    /// </summary>
    void OnDsProp(Props prop)
    {
        if (harvestList == null)
            return;
        for (int i = 0; i < harvestList.Count; i++)
        {
            if(harvestList[i] == prop)
            {
                harvestList.RemoveAt(i);
                harvestPropList.RemoveAt(i);
                uiMultiScroller.DelItem(i);
                break;
            }
        }
    }
    /// <summary>
    /// Unsubscribes even if Active never ran; rune items exist only after initialization, hence the
    /// hadInit check.
    /// </summary>
    public override void Free()
    {
        TempRecord.onTempValueChange -= OnTempValueChange;
        PropsManager.onDSProps -= OnDsProp;
        if (!hadInit)
            return;
        if (runeItems.Count > 0)
        {
            for (int i = 0; i < runeItems.Count; i++)
            {
                runeItems[i].Free();
            }
            runeItems.Clear();
        }
    }

    void OnTempValueChange()
    {
        txt_exp.text = TempRecord.ToAddExp.ToString();
        txt_level.text = TempRecord.ToAddLevel.ToString();
        txt_gold.text = TempRecord.ToAddGold.ToString();
    }
}
