/*
 * A gear-strengthening screen that links a bag view, a detail panel and one slot through
 * DragDropController callbacks. OnBeginDrag records where a drag began in iCurrDragDir, and stores
 * the dragged bag prop in dragProps. OnDrop reads both to put gear into the slot or take it out,
 * then CheckStrengthenConditon redraws the labels from mainProp. Strengthen charges the fee and
 * may raise mainProp's level in place. Close hands slot gear back through HandleTempProp and
 * recomputes the player's values.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Strengthen screen: a piece of gear dragged from the bag into the slot shows its level, the
/// chance to raise it and the fee; the button pays the fee and raises the level at that chance.
/// </summary>
public class StrengthenGUI : IGUI
{
    /// <summary>
    /// Button event id handled by GUIEvent next to GData.EVENT_CLOSE_GUI, so the two values must
    /// stay different.
    /// </summary>
    private const int EVENT_STRENGTHEN = 12001;

    private UIPackageItem packageItem;
    private UIPropsInfoItem propsInfoItem;
    private DragDropController dragDropController;
    private RectTransform outRect;
    private Vector2 clickPos;

    private UIPackagePropItem mainItem;
    private Props mainProp;
    /// <summary>
    /// Filled by packageItem.OnBeginDrag through ref when a drag starts in the bag, and read by
    /// OnDrop only in the bag-to-slot case.
    /// </summary>
    private Props dragProps;
    /// <summary>
    /// 起拖方向 1 背包中 0 强化主栏
    /// </summary>
    private int iCurrDragDir = -1;

    private Button btn_strengthen;
    private Text txt_des;
    private Text txt_level;
    private Text txt_rate;
    private Text txt_consume;
    private Image img_consume;

    public StrengthenGUI()
    {
    }

    public override void Init()
    {
        iUiId = GUIDef.GUI_StrengthenGUI;
        isFullScreen = true;
        Transform strengthenMoudle = trans.FindChild("StrengthenMoudle");

        PlayerManager.LoadEquipmentIcon();
        propsInfoItem = new UIPropsInfoItem(this, trans.FindChild("PropsInfoItem"));
        packageItem = new UIPackageItem(this, trans.FindChild("PackageItem"), propsInfoItem, true);
        packageItem.InitAttr(true, false);
        dragDropController = trans.GetComponent<DragDropController>();
        // The handlers are attached after ModifyArea; the controller calls them back with the area
        // a drag starts or ends in.
        dragDropController.ModifyArea();
        dragDropController.onBeginDrag = OnBeginDrag;
        dragDropController.onDrop = OnDrop;

        outRect = GameTools.GetComponent<RectTransform>(trans, "outRect");
        GameTools.GetComponent<Text>(strengthenMoudle, "Txt_qianghua").text = S._("装备强化");
        txt_des = GameTools.GetComponent<Text>(strengthenMoudle, "Txt_miaoshuwenzi");
        txt_level = GameTools.GetComponent<Text>(strengthenMoudle, "Txt_dengji");
        txt_rate = GameTools.GetComponent<Text>(strengthenMoudle, "Txt_chenggonglv");
        txt_consume = GameTools.GetComponent<Text>(strengthenMoudle, "Txt_xiaohao");
        img_consume = GameTools.GetComponent<Image>(strengthenMoudle, "Img_xiaohaotubiao");
        mainItem = new UIPackagePropItem(this, strengthenMoudle.FindChild("StrengthenArea/MainProp"));
        btn_strengthen = GameTools.GetComponent<Button>(strengthenMoudle, "Btn_qianghua");
        btn_strengthen.onClick.AddListener(() => GUIEvent(EVENT_STRENGTHEN));

        Control.mySceneManager.mainCameraScript.FixedUIView();
        // The slot is empty at Init, so this shows the prompt and hides the button and the values.
        CheckStrengthenConditon();
    }

    /// <summary>
    /// Shows the level, chance and fee of the gear in the slot, or why nothing can be done.
    /// </summary>
    void CheckStrengthenConditon()
    {
        // Checks run in order (empty slot, then gear that cannot be strengthened), so the rate
        // lookup below only ever sees strengthenable gear.
        if (mainProp == null)
        {
            txt_des.text = S._("请放入装备");
            ShowStrengthenInfo(false);
            return;
        }
        if (!mainProp.canStrengthen)
        {
            txt_des.text = S._("该装备不能强化");
            ShowStrengthenInfo(false);
            return;
        }
        StrengthenSuccessRate rate = PropsManager.GetStrengthenSuccessRate(mainProp);
        txt_level.text = string.Format("+{0}", mainProp.StrengthenLevel);
        // Rates are in tenths of a percent: 750 shows as 75%.
        txt_rate.text = string.Format("{0}%", rate.ShowRate(mainProp.StrengthenLevel) * 0.1f);
        // The consume type's int value indexes the icon table, and Strengthen uses the same value
        // as a template id for checking and taking the fee.
        img_consume.sprite = CommonTexture.EconomicIcon[(int)mainProp.strengthenComsumeType];
        txt_consume.text = mainProp.iStrengthenComsumeValue.ToString();
        ShowStrengthenInfo(true);
    }

    void ShowStrengthenInfo(bool active)
    {
        // The button shows only when both checks above pass, so Strengthen can be reached only
        // with strengthenable gear in the slot. The description text always takes the opposite
        // state to the values.
        btn_strengthen.gameObject.SetActive(active);
        txt_level.enabled = active;
        txt_rate.enabled = active;
        txt_consume.enabled = active;
        img_consume.enabled = active;
        txt_des.enabled = !active;
    }

    /// <summary>
    /// The fee is paid whether or not the level rises; the real chance may differ from the one
    /// shown.
    /// </summary>
    void Strengthen()
    {
        // Without enough of the fee, nothing is taken and the level stays as it is.
        if (!PropsManager.CheckHadEnoughProps((int)mainProp.strengthenComsumeType, mainProp.iStrengthenComsumeValue, true))
        {
            return;
        }
        PropsManager.HandleUsePropsByTemplateId((int)mainProp.strengthenComsumeType, mainProp.iStrengthenComsumeValue, S._("强化装备"));
        StrengthenSuccessRate rate = PropsManager.GetStrengthenSuccessRate(mainProp);
        // Random.Range with ints gives 0 to 999. A RealRate of 750 makes rolls 0–749 succeed,
        // which is 75%; a rate of 0 never succeeds, and 1000 or more always does.
        if (Random.Range(0, 1000) < rate.RealRate(mainProp.StrengthenLevel))
        {
            mainProp.StrengthenLevel++;
            Control.audioManager.PlaySound("ui/sg_yx_shengji");
            Control.guiManager.OpenGUI(new TipsInfoGUI(2f, S._("强化成功!")));
        }
        else
        {
            Control.guiManager.OpenGUI(new TipsInfoGUI(2f, S._("强化失败!")));
        }
        // The panel and labels are redrawn after either outcome, since the level and the fee for
        // the next try can both change.
        propsInfoItem.ModifyProps(mainProp);
        CheckStrengthenConditon();
    }

    bool OnBeginDrag(ref GameObject m_DraggingIcon, int index, int pos, Transform clickTrans)
    {
        // Reset first, so a drag that starts over nothing draggable leaves -1 and the following
        // OnDrop ignores it.
        iCurrDragDir = -1;
        if (pos == DragDropController.DRAG_AREA)
        {
            // In the bag area, packageItem decides whether the drag starts and fills the direction
            // and dragged prop through ref.
            return packageItem.OnBeginDrag(ref m_DraggingIcon, index, ref iCurrDragDir, ref dragProps);
        }
        // An empty slot has nothing to drag out.
        if (mainProp == null)
        {
            return false;
        }
        iCurrDragDir = DragDropController.OTHER_TO_PACKAGE;
        // The icon is parented to the Canvas and moved to the last sibling so it draws above the
        // rest of the UI. Turning raycastTarget off keeps it from blocking raycasts to what lies
        // under the pointer.
        m_DraggingIcon = new GameObject("icon");
        m_DraggingIcon.transform.SetParent(Canvas.transform, false);
        m_DraggingIcon.transform.SetAsLastSibling();
        RawImage image = m_DraggingIcon.AddComponent<RawImage>();
        image.raycastTarget = false;
        image.texture = mainProp.icon;
        image.SetNativeSize();
        return true;
    }

    /// <summary>
    /// Gear from the bag leaves the bag while it is in the slot; worn gear stays worn and is only
    /// marked as taken. Dragging it out of the slot undoes that.
    /// </summary>
    void OnDrop(int index, int pos)
    {
        if (iCurrDragDir < 0)
        {
            return;
        }
        if (iCurrDragDir == DragDropController.PACKAGE_TO_OTHER)
        {
            // Only equipment dropped on the slot's drop area is taken; any other drop leaves
            // everything unchanged.
            if (pos != DragDropController.DROP_AREA || dragProps.iBigType != EPropType.Equipment)
            {
                return;
            }
            mainProp = PropsManager.HandleEnchantOrGildPropsChange(mainProp, dragProps);
            UIPackagePropItem.ModifyGameItemAttr(mainItem, mainProp, () => propsInfoItem.ModifyProps(mainProp), false);
            propsInfoItem.ModifyProps(mainProp);
            // Set before ModifyPropsList so the bag redraw sees the current slot piece.
            UIPackageItem.focusEquipment = mainProp.hadEquipment ? mainProp : null;
            packageItem.ModifyPropsList();
        }
        else
        {
            // Gear dropped back onto the slot stays where it is.
            if (pos == DragDropController.DROP_AREA)
            {
                return;
            }
            mainItem.Nonuse();
            // HandleTempProp still needs mainProp, so mainProp is cleared only after it has run.
            HandleTempProp();
            UIPackageItem.focusEquipment = null;
            packageItem.ModifyPropsList();
            mainProp = null;
        }
        CheckStrengthenConditon();
        Control.audioManager.PlaySound("ui/yx_tuozhuai", 0, 0);
    }

    /// <summary>
    /// Gear taken out of the bag goes back into it.
    /// </summary>
    void HandleTempProp()
    {
        if (mainProp != null && !mainProp.hadEquipment)
        {
            PropsManager.HandleGetProps(mainProp, false);
        }
    }

    public override void GUIEvent(int eventType)
    {
        Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
        switch (eventType)
        {
            case GData.EVENT_CLOSE_GUI:
                Control.guiManager.CloseGUI(iUiId);
                break;
            case EVENT_STRENGTHEN:
                Strengthen();
                break;
        }
    }

    public override void Open()
    {
        base.Open();
        Control.audioManager.PlaySound("ui/yx_jiemian", 0, 0);
    }

    /// <summary>
    /// A press inside outRect, the backdrop, closes the screen.
    /// </summary>
    public override void Action()
    {
        // An unfocused screen ignores presses.
        if (!isFocus)
        {
            return;
        }
        if (Control.inputManager.GetMouseButtonDown(0))
        {
            clickPos = Control.inputManager.MousePosition;
            if (RectTransformUtility.RectangleContainsScreenPoint(outRect, clickPos))
            {
                GUIEvent(GData.EVENT_CLOSE_GUI);
            }
        }
    }

    public override void Close()
    {
        propsInfoItem.Free();
        packageItem.Free();
        // Runs before focusEquipment is cleared, so gear still in the slot is returned to the bag
        // when the screen closes.
        HandleTempProp();
        UIPackageItem.focusEquipment = null;
        PlayerManager.FreeEquipmentIcon();
        // A strengthened worn piece changes the player's values.
        Control.playerManager.CalcPlayersAttr(ref PlayerManager.currPlayer, false);
        Control.audioManager.PlaySound("ui/yx_jiemian", 0, 0);
    }
}
