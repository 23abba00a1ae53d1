/*
 * Lets the player drag an item from the package into a single slot and raise its quality to gold.
 * Init wires the package list, the info panel and the DragDropController callbacks. OnBeginDrag
 * records the drag direction in iCurrDragDir, and OnDrop uses it either to place the dragged item
 * in the slot or to send the slot item back. The gild button appears only while the slot holds a
 * below-gold item and no gild has happened yet. Close frees the panels and hands an unequipped
 * slot item back through HandleTempProp.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GildGUI : IGUI
{
    UIPackageItem packageItem;
    UIPropsInfoItem propsInfoItem;

    DragDropController dragDropController;

    RectTransform outRect;
    Vector2 clickPos;

    UIPackagePropItem mainItem;
    Props mainProp;
    Button btn_gild;
    Transform gildMoudle;

    GameObject gildTable;
    /// <summary>
    /// Set on the first successful gild and not reset in this class, so one screen instance allows
    /// only one gild.
    /// </summary>
    bool hadFinishGild;
    Transform effect_trans;

    Props dragProps;

    /// <summary>
    /// A value of -1 means no valid drag is in progress, and OnDrop ignores the drop.
    /// </summary>
    private int iCurrDragDir = -1;

    /// <summary>
    /// The passed object may be null, in which case no "texiao" effect is toggled.
    /// </summary>
    public GildGUI(GameObject game)
    {
        gildTable = game;
    }

    public override void Init()
    {
        iUiId = GUIDef.GUI_GildGUI;
        isFullScreen = true;
        PlayerManager.LoadEquipmentIcon();
        gildMoudle = trans.FindChild("GildMoudle");
        propsInfoItem = new UIPropsInfoItem(this, trans.FindChild("PropsInfoItem"));
        packageItem = new UIPackageItem(this, trans.FindChild("PackageItem"), propsInfoItem,true);
        packageItem.InitAttr(true, false);
        dragDropController = trans.GetComponent<DragDropController>();
        dragDropController.ModifyArea();
        dragDropController.onBeginDrag = OnBeginDrag;
        dragDropController.onDrop = OnDrop;
        GameTools.GetComponent<Text>(gildMoudle, "Txt_dujin").text = S._("点石成金");
        if (gildTable != null)
        {
            effect_trans = gildTable.transform.FindChild("texiao");
        }
        Transform area = gildMoudle.FindChild("GildArea");
        mainItem = new UIPackagePropItem(this, area.FindChild("MainProp"));

        outRect = GameTools.GetComponent<RectTransform>(trans, "outRect");
        Control.mySceneManager.mainCameraScript.FixedUIView();

        btn_gild = GameTools.GetComponent<Button>(gildMoudle, "Btn_dianshichengjin");
        // The button stays hidden until OnDrop places a below-gold item in the slot.
        btn_gild.gameObject.SetActive(false);
        btn_gild.onClick.AddListener(() =>
            {
                // Three guards run in order: an empty slot does nothing, an item already gold
                // shows a tip, and a finished gild does nothing.
                if (mainProp == null)
                {
                    return;
                }
                if (mainProp.Quality >= Props.QUALITY_GOLD)
                {
                    Control.guiManager.OpenGUI(new TipsInfoGUI(2, S._("不需要镀金")));
                    return;
                }
                if (hadFinishGild)
                {
                    return;
                }
                // The flag is set before any changes, so a repeated click cannot gild twice.
                hadFinishGild = true;
                btn_gild.gameObject.SetActive(false);
                if (effect_trans != null)
                {
                    effect_trans.gameObject.SetActive(false);
                }
                // Quality is changed on the slot item itself, so the info panel and the slot's
                // quality icon are refreshed afterwards.
                mainProp.Quality = Props.QUALITY_GOLD;
                propsInfoItem.ModifyProps(mainProp);
                mainItem.SetQualityIcon(CommonTexture.QualityIcon[mainProp.Quality]);
                Control.audioManager.PlaySound("ui/sg_yx_shengji");
                Control.guiManager.OpenGUI(new TipsInfoGUI(2, S._("镀金成功!")));
            });
    }

    /// <summary>
    /// While focused, releasing the mouse inside outRect closes the screen.
    /// </summary>
    public override void Action()
    {
        if (!isFocus)
            return;
        if (Control.inputManager.GetMouseButtonUp(0))
        {
            clickPos = Control.inputManager.MousePosition;
            if (RectTransformUtility.RectangleContainsScreenPoint(outRect, clickPos))
            {
                GUIEvent(GData.EVENT_CLOSE_GUI);
            }
        }
    }

    /// <summary>
    /// Returns whether a drag starts. Drags from the package area are delegated to packageItem,
    /// which fills iCurrDragDir and dragProps. Any other position drags the slot item and requires
    /// one to be present.
    /// </summary>
    bool OnBeginDrag(ref GameObject m_DraggingIcon, int index, int pos, Transform clickTrans)
    {
        iCurrDragDir = -1;

        if (pos == DragDropController.DRAG_AREA)
        {
            return packageItem.OnBeginDrag(ref m_DraggingIcon, index, ref iCurrDragDir, ref dragProps);
        }
        else
        {
            if (mainProp == null)
            {
                return false;
            }
            iCurrDragDir = DragDropController.OTHER_TO_PACKAGE;
            m_DraggingIcon = new GameObject("icon");
            // The icon is placed last under the canvas so it draws on top. raycastTarget is off so
            // the icon does not intercept the pointer under it.
            m_DraggingIcon.transform.SetParent(Canvas.transform, false);
            m_DraggingIcon.transform.SetAsLastSibling();
            RawImage image = m_DraggingIcon.AddComponent<RawImage>();
            image.raycastTarget = false;
            image.texture = mainProp.icon;
            image.SetNativeSize();
        }
        return true;
    }

    void OnDrop(int index, int pos)
    {
        if (iCurrDragDir < 0)
            return;
        // Package-to-slot: the drop must land in DROP_AREA, and items of type EOther or ESundries
        // are ignored.
        if (iCurrDragDir == DragDropController.PACKAGE_TO_OTHER)
        {
            if (pos != DragDropController.DROP_AREA)
            {
                Debuger.Log("背包间拖无效");
                return;
            }
            if (dragProps.iBigType == EPropType.EOther || dragProps.iBigType == EPropType.ESundries)
                return;

            // The manager receives the current slot item and the dragged item, and its result
            // becomes the new slot item.
            mainProp = PropsManager.HandleEnchantOrGildPropsChange(mainProp, dragProps);
            propsInfoItem.ModifyProps(mainProp);

            UIPackagePropItem.ModifyGameItemAttr(mainItem, mainProp, () =>
            {
                propsInfoItem.ModifyProps(mainProp);
            }, false);
            // The button shows only for a below-gold item when no gild has been done yet.
            if(!hadFinishGild && mainProp.Quality < Props.QUALITY_GOLD)
            {
                btn_gild.gameObject.SetActive(true);
            }
            else
            {
                btn_gild.gameObject.SetActive(false);
            }
            // An equipped slot item becomes the package's focused equipment; otherwise the focus
            // is cleared before the list is refreshed.
            if (!mainProp.hadEquipment)
            {
                UIPackageItem.focusEquipment = null;
            }
            else
            {
                UIPackageItem.focusEquipment = mainProp;
            }
            
            packageItem.ModifyPropsList();
        }
        else
        {
            // Slot-to-package: the drop must land outside DROP_AREA.
            if (pos == DragDropController.DROP_AREA)
            {
                Debuger.Log("镀金区域无效");
                return;
            }
            mainItem.Nonuse();
            // An unequipped slot item is handed back through PropsManager.HandleGetProps. An
            // equipped one is only unfocused, followed by a refresh of the package list.
            if (!mainProp.hadEquipment)
            {
                PropsManager.HandleGetProps(mainProp, false);
            }
            else
            {
                UIPackageItem.focusEquipment = null;
                packageItem.ModifyPropsList();
            }
            mainProp = null;
        }

        Control.audioManager.PlaySound("ui/yx_tuozhuai");
    }

    public override void GUIEvent(int eventType)
    {
        switch (eventType)
        {
            case GData.EVENT_CLOSE_GUI:
                Control.guiManager.CloseGUI(iUiId);
                break;
            case MainGUI.EVENT_OPEN_StoreGUI:
                Control.guiManager.OpenGUI(new StoreGUI(null));
                break;
        }
    }

    /// <summary>
    /// This is the same hand-back as a slot-to-package drop, used on Close so an unequipped item is
    /// not left in the slot.
    /// </summary>
    public void HandleTempProp()
    {
        if (mainProp != null && !mainProp.hadEquipment)
        {
            PropsManager.HandleGetProps(mainProp, false);
        }
    }

    public override void Open()
    {
        base.Open();
        Control.audioManager.PlaySound("ui/yx_jiemian");
    }

    /// <summary>
    /// Panels are freed first, then the slot item is handed back, the focus is cleared and the
    /// equipment icons are freed.
    /// </summary>
    public override void Close()
    {
        propsInfoItem.Free();
        packageItem.Free();
        HandleTempProp();
        UIPackageItem.focusEquipment = null;
        PlayerManager.FreeEquipmentIcon();
        Control.audioManager.PlaySound("ui/yx_jiemian");
    }
};
