using UnityEngine;
/// <summary>
/// Confirmation for returning to town; with useSpecialProp set it opens the package in log mode
/// instead.
/// </summary>
public class BackToTownQuestion : IGUIEvent
{
    bool useSpecialProp;
    /// <summary>
    /// Static so other dialogs can reset it; FinishFasterChapterQuestion sets it back to -1.
    /// </summary>
    public static int iTemplate;
    public BackToTownQuestion(int template = -1, bool ok = false)
    {
        this.useSpecialProp = ok;
        iTemplate = template;
    }
	public void ProcessOK ()
	{
        if (useSpecialProp)
        {
            GpDeviceInterface.PlayInterstital(-1, -1);
            Control.guiManager.OpenGUI(new PackageGUI(true));
        }
        else
        {
            // This branch only runs when useSpecialProp is false, so false is always passed.
            Control.mySceneManager.BackToTown(useSpecialProp);
        }
	}
	public void ProcessCancel ()
	{
		// 102 is the id of the dialog screen that every question closes.
		Control.guiManager.CloseGUI(102);
    }
}
public class ContinueLastChapterQuestion : IGUIEvent
{
    public void ProcessOK()
    {
        Control.playerManager.LoadEquipmentRecord(false);
        Control.chapterManager.ContinueLastChapter();
    }
    public void ProcessCancel()
    {
        Control.mySceneManager.HandleCurrChapterToGet(false);
        Control.guiManager.CloseGUI(102);
    }
}
public class ExistGameQuestion : IGUIEvent
{
	public void ProcessOK ()
	{
       Control.QuitGame();
	}
	public void ProcessCancel ()
	{
		Control.guiManager.CloseGUI(102);
    }
}

/// <summary>
/// Cancelling does nothing, so the dialog is not closed from here.
/// </summary>
public class FinishFasterChapterQuestion : IGUIEvent
{
    public void ProcessOK()
    {
        BackToTownQuestion.iTemplate = -1;
        Control.guiManager.OpenGUI(new PackageGUI(true));
        Control.guiManager.CloseGUI(102);
    }
    public void ProcessCancel()
    {
    }
}
public class GotoNextLayerQuestion : IGUIEvent
{
    public void ProcessOK()
    {
        Control.chapterManager.GotoNextLayer();
    }
    public void ProcessCancel()
    {
        Control.guiManager.CloseGUI(102);
    }
}

/// <summary>
/// 去购买
/// </summary>
public class GoToStoreQuestion : IGUIEvent
{
    OnUIClose ui_event;
    public GoToStoreQuestion(OnUIClose ui_event = null)
    {
        this.ui_event = ui_event;
    }
    public void ProcessOK()
    {
        Control.guiManager.OpenGUI(new StoreGUI(ui_event));
        Control.guiManager.CloseGUI(102);
    }
    public void ProcessCancel()
    {
        Control.guiManager.CloseGUI(102);
    }
}
/// <summary>
/// 一键出售
/// </summary>
public class OnKeySellQuestion : IGUIEvent
{
    System.Collections.Generic.List<Props> toSell;
    int iTotalSellGold;
    public OnKeySellQuestion(System.Collections.Generic.List<Props> list, int gold)
    {
        toSell = list;
        iTotalSellGold = gold;
    }
    /// <summary>
    /// The items are removed and the gold credited without closing the dialog here.
    /// </summary>
    public void ProcessOK()
    {
        PropsManager.HandleSellOrDelProps(toSell);
        PlayerManager.currRecord.ModifyGold(iTotalSellGold,S._("一键出售"));
        Control.guiManager.OpenGUI(new TipsInfoGUI(2f, string.Format(S._("获得黄金 x{0}"), iTotalSellGold)));
    }
    public void ProcessCancel()
    {
        Control.guiManager.CloseGUI(102);
    }
}
public class OpenTreasureChestQuestion : IGUIEvent
{
    Props prop;
    DomeUnitCore unit;
    ChestsTrigger chest;
    public OpenTreasureChestQuestion(ChestsTrigger chest, DomeUnitCore unit)
    {
        this.chest = chest;
        this.unit = unit;
    }
    /// <summary>
    /// If the cost cannot be paid the dialog stays open and the chest remains closed.
    /// </summary>
    public void ProcessOK()
    {
        if (false == PropsManager.CheckHadEnoughProps((int)chest.treasureChest.Type, chest.treasureChest.iComsumeValue))
        {
            return;
        }
        ChestsTrigger.OpenTreasureChest(chest.treasureChest,unit);
        // The chest is marked as triggered only after it opens, so a failed payment leaves it
        // usable.
        chest.hadTrigger = true;
        SceneLayout.TriggerUnit(unit);
        Control.guiManager.CloseGUI(102);
    }
    public void ProcessCancel()
    {
        Control.guiManager.CloseGUI(102);
    }
}

public class ToDelPropsQuestion : IGUIEvent
{
    Props prop;
    public ToDelPropsQuestion(Props props)
    {
        prop = props;
    }
    /// <summary>
    /// The pending item is granted only when the opened package closes, letting the player clear
    /// space first.
    /// </summary>
    public void ProcessOK()
    {
        //选择装备
        Control.guiManager.OpenGUI(new PackageGUI(false, OnPackageGUIClose));
        Control.guiManager.CloseGUI(102);
    }
    public void ProcessCancel()
    {
        Control.guiManager.CloseGUI(102);
    }
    public void OnPackageGUIClose()
    {
        Control.mainGUI.AppendGainProp(PlayerManager.currPlayerUnit.NamePos, prop);
        PropsManager.HandleGetProps(prop,true);
    }
}
public class UnlockPackageQuestion : IGUIEvent
{
    int Type;
    int iValue;
    public UnlockPackageQuestion(int type,int value)
    {
        Type = type;
        iValue = value;
    }
    /// <summary>
    /// The cost is checked before it is spent, then the package is unlocked; on failure the dialog
    /// stays open.
    /// </summary>
    public void ProcessOK()
    {
        if (false == PropsManager.CheckHadEnoughProps(Type, iValue))
        {
            return;
        }
        PropsManager.HandleUsePropsByTemplateId(Type, iValue,S._("开启背包"),false);
        PropsManager.HanleUnlockPackage();
    }
    public void ProcessCancel()
    {
        Control.guiManager.CloseGUI(102);
    }
}
