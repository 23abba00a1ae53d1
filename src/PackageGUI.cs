/*
 * Full-screen player panel with four tabs (equipment, skill, harvest log, settings), each backed
 * by its own item object under the GUI's transform. Init finds the four panels, labels the toggle
 * group and hooks the close button. Open shows the equipment tab, or, in special harvest mode,
 * only the harvest tab with the menu and close button hidden. OnMenuValueChange enables one panel,
 * disables the other three and whitens the chosen label. Close frees all four panels and then runs
 * the optional callback passed to the constructor.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackageGUI : IGUI
{
    private OnUIClose onPackageGUIClose;
    const int MENU_EQUIPMENT = 0;
    const int MENU_SKILL = 1;
    const int MENU_HARVEST = 2;
    const int MENU_SETTING = 3;
    UIEquipmentItem equipmentItem;
    UISettingItem settingItem;
    UIHarvestItem harvestItem;
    UISkillItem skillItem;
    Button btn_close;
    UIToggleGroup menuGroup;
    Text txt_equipment;
    Text txt_skill;
    Text txt_harvest;
    Text txt_setting;
    /// <summary>
    /// When true, the panel is locked to the harvest tab; it is set only through the constructor.
    /// </summary>
    bool isSpecialHarvestUI = false;

    Image img_tanhao;


    public const int EVENT_ONKEY_SELL = 11601;//一键出售
    public PackageGUI(bool special_harvest = false, OnUIClose close_event = null)
    {
        isSpecialHarvestUI = special_harvest;
        onPackageGUIClose = close_event;

    }
    /// <summary>
    /// Grey used for unselected tab labels; the selected one is set to white.
    /// </summary>
    static Color txtColor = new Color(0.75f, 0.75f, 0.75f, 1.0f);
	public override void Init ()
	{
        iUiId = GUIDef.GUI_PackageGUI;
        isFullScreen = true;
        equipmentItem = new UIEquipmentItem(this, trans.FindChild("EquipmentItem"));

        settingItem = new UISettingItem(this, trans.FindChild("SettingItem"));
        harvestItem = new UIHarvestItem(this, trans.FindChild("HarvestItem"), isSpecialHarvestUI);
        skillItem = new UISkillItem(this, trans.FindChild("SkillItem"));
        menuGroup = GameTools.GetComponent<UIToggleGroup>(trans, "ToggleGroup");
        menuGroup.onToggleGroupClick = OnMenuValueChange;
        Transform menu = GameTools.GetComponent<Transform>(menuGroup.transform, "OptionA");
        txt_equipment = GameTools.GetComponent<Text>(menu, "Txt_label");
        txt_equipment.text = S._("装备");

        menu = GameTools.GetComponent<Transform>(menuGroup.transform, "OptionB");
        txt_skill = GameTools.GetComponent<Text>(menu, "Txt_label");
        txt_skill.text = S._("技能");

        img_tanhao = GameTools.GetComponent<Image>(menu, "Img_tanhao");
        // The exclamation badge on the skill tab follows the player record flag, and opening that
        // tab clears it.
        img_tanhao.enabled = PlayerManager.currRecord.toShowGetStatpoint;

        menu = GameTools.GetComponent<Transform>(menuGroup.transform, "OptionC");
        txt_harvest = GameTools.GetComponent<Text>(menu, "Txt_label");
        txt_harvest.text = S._("日志");

        menu = GameTools.GetComponent<Transform>(menuGroup.transform, "OptionD");
        txt_setting = GameTools.GetComponent<Text>(menu, "Txt_label");
        txt_setting.text = S._("设置");

        btn_close = GameTools.GetComponent<Button>(trans, "Btn_guanbi");
        btn_close.onClick.AddListener(() => { MySceneManager.isTouchGUIButton = true; GUIEvent(GData.EVENT_CLOSE_GUI); });
	}
    public override void Open()
    {
        // Equipment attributes are refreshed with a null argument on every open, before the first
        // tab is chosen.
        equipmentItem.ModifyAttr(null);
        if (isSpecialHarvestUI)
        {
            // Called with click false, so no button sound plays on opening.
            OnMenuValueChange(MENU_HARVEST, true, false);
            menuGroup.gameObject.SetActive(false);
            btn_close.gameObject.SetActive(false);
        }
        else
        {
            OnMenuValueChange(MENU_EQUIPMENT, true, false);
        }
        // Set after the first tab is chosen, so later tab clicks play a sound.
        isOpen = true;
    }
    void SetMenuTxtColor()
    {
        txt_equipment.color = txtColor;
        txt_skill.color = txtColor;
        txt_setting.color = txtColor;
        txt_harvest.color = txtColor;
    }
	public override void GUIEvent (int eventType)
	{
        Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
        switch (eventType)
        {
            case GData.EVENT_CLOSE_GUI:
                Control.guiManager.CloseGUI(iUiId);
                break;
            case MainGUI.EVENT_OPEN_StoreGUI://商店
                Control.guiManager.OpenGUI(new StoreGUI(null));
                break;
        }
	}
    public void ModifyEquipmentItemAttr()
    {
        equipmentItem.ModifyFightAttr();
    }
	public override void Close ()
	{
        equipmentItem.Free();
        harvestItem.Free();
        skillItem.Free();
        settingItem.Free();
        // The callback runs after the panels are freed; ToDelPropsQuestion uses it to hand over a
        // pending item once the bag has closed.
        if (onPackageGUIClose != null)
        {
            onPackageGUIClose();
        }
	}
    void OnMenuValueChange(int index,bool ok, bool click)
    {
        // The toggle group also reports the tab being switched off; only the switch-on call does
        // any work.
        if (!ok)
            return;
        if (isOpen && click)
        {
            Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
        }
        // All labels return to grey first, so only the chosen tab stays white.
        SetMenuTxtColor();
        switch (index)
        {
            case MENU_EQUIPMENT:
                equipmentItem.Enable = true;
                settingItem.Enable = false;
                harvestItem.Enable = false;
                skillItem.Enable = false;
                txt_equipment.color = Color.white;
                break;
            case MENU_SKILL:
                equipmentItem.Enable = false;
                settingItem.Enable = false;
                harvestItem.Enable = false;
                skillItem.Enable = true;
                img_tanhao.enabled = false;
                // Both the saved record flag and the temporary record copy are cleared, so the
                // badge stays hidden.
                PlayerManager.currRecord.toShowGetStatpoint = false;
                TempRecord.origionGetShowStatpoint = false;

                // Each tab except equipment fires a guide trigger with its own id when shown.
                Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.EOpenGUI, "118");

                txt_skill.color = Color.white;
                break;
            case MENU_HARVEST:
                equipmentItem.Enable = false;
                settingItem.Enable = false;
                harvestItem.Enable = true;
                skillItem.Enable = false;

                Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.EOpenGUI, "111");

                txt_harvest.color = Color.white;
                break;
            case MENU_SETTING:
                equipmentItem.Enable = false;
                settingItem.Enable = true;
                harvestItem.Enable = false;
                skillItem.Enable = false;

                Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.EOpenGUI, "106");
                txt_setting.color = Color.white;
                break;
        }
    }

}
