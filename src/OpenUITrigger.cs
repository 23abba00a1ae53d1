using ComponentEngine;
using UnityEngine;

/// <summary>
/// 打开界面: a table standing in the way (enchanting, gilding, a store) that opens its screen iUI
/// (a GUIDef id) whenever the player steps next to it. strModel is its model; the gild table
/// (ChapterManager.overgild_table_model) is handed to its screen, which puts out its glow once it
/// has been used: a used table opens nothing.
/// </summary>
public class OpenUITrigger : ITrigger
{
    public string strModel;
    public int iUI;

    public OpenUITrigger(int ui, string model)
        : base(ETriggerType.EOpenUI)
    {
        iUI = ui;
        strModel = model;
    }

    public override void OnTrigger(DomeUnitCore unit)
    {
        switch (iUI)
        {
            case GUIDef.GUI_EnchantGUI:
                Control.guiManager.OpenGUI(new EnchantGUI());
                break;
            case GUIDef.GUI_GildGUI:
                Transform glow = unit.BaseGameObject.transform.FindChild("texiao");
                if (glow != null && glow.gameObject.activeSelf)
                    Control.guiManager.OpenGUI(new GildGUI(unit.BaseGameObject));
                break;
            case GUIDef.GUI_StrengthenGUI:
                Control.guiManager.OpenGUI(new StrengthenGUI());
                break;
            case GUIDef.GUI_ReformGUI:
                Control.guiManager.OpenGUI(new ReformGUI());
                break;
            case GUIDef.GUI_MysteryStoreGUI:
                Control.guiManager.OpenGUI(new MysteryStoreGUI(ChapterManager.currChapter.Refid));
                break;
        }
    }
}
