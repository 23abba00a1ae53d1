/*
 * An equipment screen that combines a player attribute panel, a bag list, an item info panel, a
 * row of equipped-item slots and a rendered view of the player model. Slot i mirrors
 * PlayerManager.Equipment[i], and the same index is an equipment's iSmallType, so dropping a bag
 * item equips it into the slot of its small type. The screen subscribes to
 * PlayerManager.onEquipmentChange to refresh attributes and slots, and Free must be called to
 * unsubscribe, release slot icons and restore the saved player position. Selecting a bag item
 * previews attribute changes by rebuilding the player's stats on a scratch Player. Dragging from a
 * slot to the bag unequips that item, and dragging a bag item onto the slot area equips it.
 */
using ComponentEngine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIEquipmentItem : UIBaseItem {
    private UIPlayerAttrItem uiPlayerAttrItem;
    private DragDropController dragDropController;

    /// <summary>
    /// Only needed while building the slots; cleared at the end of the constructor.
    /// </summary>
    private Transform[] equipmentTrans;             // 穿戴的装备
    private UIPackagePropItem[] equipmentItem;      // 穿戴的装备

    private UIPackageItem packageItem;
    private UIPropsInfoItem propsInfoItem;
    private ModelView model;
    private RawImage rimg_player;

    private Vector3 playerPos;
    /// <summary>
    /// Scratch player reused for every attribute preview, so it holds no real player state between
    /// calls.
    /// </summary>
    private Player tempPlayer = new Player();
    /// <summary>
    /// Reused buffer of keys so that dictionary values can be rewritten while looping over them.
    /// </summary>
    private List<EnumAttrType> attr_list = new List<EnumAttrType>();

    private UIPackagePropItem selectedEuqipItem;
    private Props dragProps;

    /// <summary>
    /// -1 means the current drag was refused; set by OnBeginDrag and checked first in OnDrop.
    /// </summary>
    private int iCurrDragDir = -1;                  // 当前拖拽的方向
    private int iDragIndex;                         // 拖拽索引
    private int iDropIndex;                         // 释放索引

    public UIEquipmentItem(IGUI gui, Transform trans) : base(gui, trans) {
        uiPlayerAttrItem = new UIPlayerAttrItem(gui, trans);
        uiPlayerAttrItem.InitAttr(PlayerManager.currPlayerFightAttr);

        propsInfoItem = new UIPropsInfoItem(gui, trans.FindChild("PropsInfoItem"));

        Transform equipmentsTrans = trans.FindChild("EquipmentList");
        packageItem = new UIPackageItem(gui, trans.FindChild("PackageItem"), propsInfoItem, false);
        packageItem.onSelectedItem = OnPackageItemSelected;
        equipmentItem = new UIPackagePropItem[PlayerManager.EQUIPMENT_COUNT];
        equipmentTrans = new Transform[PlayerManager.EQUIPMENT_COUNT];
        // Slot order here fixes the index-to-small-type mapping used by Equipment and by equipping
        // in OnDrop.
        equipmentTrans[0] = GameTools.GetComponent<Transform>(equipmentsTrans, "Img_wuqidikuang");
        equipmentTrans[1] = GameTools.GetComponent<Transform>(equipmentsTrans, "Img_toukuidikuang");
        equipmentTrans[2] = GameTools.GetComponent<Transform>(equipmentsTrans, "Img_sihizhuangdikuang");
        equipmentTrans[3] = GameTools.GetComponent<Transform>(equipmentsTrans, "Img_hushoudikuang");
        equipmentTrans[4] = GameTools.GetComponent<Transform>(equipmentsTrans, "Img_xiezidikuang");
        equipmentTrans[5] = GameTools.GetComponent<Transform>(equipmentsTrans, "Img_yaodaidikuang");
        equipmentTrans[6] = GameTools.GetComponent<Transform>(equipmentsTrans, "Img_xiangliandikuang");
        equipmentTrans[7] = GameTools.GetComponent<Transform>(equipmentsTrans, "Img_jiezhidikuang");
        rimg_player = GameTools.GetComponent<RawImage>(trans, "Rimg_player");

        packageItem.InitAttr(false, false);
        dragDropController = gameObject.GetComponent<DragDropController>();
        dragDropController.ModifyArea();
        dragDropController.onBeginDrag = OnBeginDrag;
        dragDropController.onDrop = OnDrop;
        for (int i = 0; i < equipmentItem.Length; i++) {
            // Each slot is a clone of the bag cell prefab parented to its frame, starting empty,
            // with Index i so drag events report which slot was touched.
            GameObject itemObj = GameObject.Instantiate(packageItem.PackageBagItem);
            itemObj.transform.SetParent(equipmentTrans[i], false);
            itemObj.transform.localPosition = Vector3.zero;
            equipmentItem[i] = new UIPackagePropItem(uiLayout, itemObj.transform);
            equipmentItem[i].Nonuse();
            equipmentItem[i].Index = i;
        }
        equipmentTrans = null;
        PlayerManager.onEquipmentChange += ModifyAttr;

        // Saved so Free can put the player back where it was.
        playerPos = PlayerManager.currPlayerPos.CurrPosition;
        model = new ModelView(rimg_player.rectTransform.rect, null, 0.5f, -2.5f, ViewMode.RenderBufferMode, 0.7f, 512, 512, 0f);
        // The player model is rendered into a texture shown by rimg_player.
        model.SetModel(PlayerManager.currPlayerGameObject, 0.5f, 1f, 0f);
        rimg_player.texture = model.RenderTarget;
    }

    public void ModifyFightAttr() {
        uiPlayerAttrItem.ModifyOtherAttr(PlayerManager.currPlayerFightAttr);
    }

    public void ModifyAttr(Props equipment) {
        ModifyFightAttr();
        ModifyEquipmentList(equipment);
    }

    public void ModifyEquipmentList(Props equipment) {
        for (int i = 0; i < PlayerManager.Equipment.Length; i++) {
            if (PlayerManager.Equipment[i] == null) {
                equipmentItem[i].Nonuse();
            } else {
                // Icons load lazily at 60x60 and are released in FreeEquipmentIcon.
                if (PlayerManager.Equipment[i].icon == null) {
                    PlayerManager.Equipment[i].icon = Resource.GetIcon(PlayerManager.Equipment[i].strIcon, 60, 60, false, false);
                }
                equipmentItem[i].baseItem = PlayerManager.Equipment[i];
                ModifyGameItemAttr(equipmentItem[i], PlayerManager.Equipment[i]);
                // Only the slot holding the changed equipment, matched by iId, is reselected, and
                // without the click sound.
                if (equipment != null && equipment.iId == PlayerManager.Equipment[i].iId) {
                    SelectedItem(equipmentItem[i], PlayerManager.Equipment[i], false);
                }
            }
        }
    }

    private void ModifyGameItemAttr(UIPackagePropItem item, Props prop) {
        // Clicking a slot selects it and clears the bag selection; the last delegate unequips the
        // item by its small type.
        UIPackagePropItem.ModifyGameItemAttr(item, prop, delegate {
            SelectedItem(item, prop);
            packageItem.UnSelectedItem();
        }, false, delegate { Control.playerManager.DemountEquipment(prop.iSmallType); });
    }

    #region item点击，选中
    private void OnPackageItemSelected(Props props) {
        // Clears any slot selection first, so the bag and the slots never show selections at the
        // same time.
        SelectedItem(null, null);

        uiPlayerAttrItem.ModifyMainAttr(PlayerManager.currPlayerFightAttr);
        if (props == null || props.iBigType != EPropType.Equipment) {
            return;
        }
        // Example: a helmet replacing an equipped helmet yields the old helmet's stats removed
        // (false) and the new one's added (true), giving raw per-attribute deltas.
        Dictionary<EnumAttrType, int> attr_change = new Dictionary<EnumAttrType, int>();
        if (PlayerManager.Equipment[props.iSmallType] != null) {
            Control.playerManager.CalcuEquipmentAttributeChange(ref attr_change, PlayerManager.Equipment[props.iSmallType], false);
        }
        Control.playerManager.CalcuEquipmentAttributeChange(ref attr_change, props, true);

        CalcEquipmentAttributeChange(ref attr_change);
        uiPlayerAttrItem.ShowAttrChange(PlayerManager.currPlayerFightAttr, attr_change);
    }

    private void CalcEquipmentAttributeChange(ref Dictionary<EnumAttrType, int> attr_change) {
        if (attr_change.Count <= 0) {
            return;
        }
        // Rebuilds the stats from base values plus the raw deltas, then applies star point and
        // skill additions, so each delta includes those additions. Example: if the rebuilt attack
        // is 110 and the current attack is 100, the entry becomes 10.
        tempPlayer.Level = PlayerManager.currPlayer.Level;
        Control.playerManager.CalcPlayerAttrWithoutAddition(ref tempPlayer);
        foreach (var attr in attr_change) {
            tempPlayer.SetAttr(attr.Key, tempPlayer.GetAttr(attr.Key) + attr.Value);
        }
        Control.playerManager.CalcuStarPointAddition(ref tempPlayer);
        Control.playerManager.CalcuSkillAddition(ref tempPlayer, PlayerManager.currPlayer.hadSkills);

        // The keys are copied first because assigning through the indexer while enumerating Keys
        // can invalidate the enumerator.
        attr_list.Clear();
        attr_list.AddRange(attr_change.Keys);
        foreach (EnumAttrType attr in attr_list) {
            attr_change[attr] = tempPlayer.GetAttr(attr) - PlayerManager.currPlayer.GetAttr(attr);
        }
    }

    /// <summary>
    /// 选择
    /// </summary>
    /// <param name="item"></param>
    /// <param name="props"></param>
    private void SelectedItem(UIPackagePropItem item, Props props, bool click = true) {
        // A null item only clears the selection, but the main attributes are still refreshed.
        if (selectedEuqipItem != null) {
            selectedEuqipItem.SetSelected(false, false);
        }
        selectedEuqipItem = item;
        if (item != null) {
            propsInfoItem.ModifyProps(props, null, 0);
            selectedEuqipItem.SetSelected(true, false);
            if (click) {
                Control.audioManager.PlaySound("ui/yx_anniu", 0f, 0f);
            }
        }
        uiPlayerAttrItem.ModifyMainAttr(PlayerManager.currPlayerFightAttr);
    }
    #endregion

    #region 拖动
    private bool OnBeginDrag(ref GameObject m_DraggingIcon, int index, int pos, Transform clickTrans) {
        iCurrDragDir = -1;
        // DRAG_AREA here is the slot row, and an empty slot refuses the drag. The icon is added as
        // the last canvas child so it draws on top, and raycastTarget is false so drops reach the
        // UI beneath it.
        if (pos == DragDropController.DRAG_AREA) {
            if (PlayerManager.Equipment[index] == null) {
                return false;
            }
            iDragIndex = index;
            iCurrDragDir = DragDropController.OTHER_TO_PACKAGE;
            m_DraggingIcon = new GameObject("icon");
            m_DraggingIcon.transform.SetParent(uiLayout.Canvas.transform, false);
            m_DraggingIcon.transform.SetAsLastSibling();
            RawImage im = m_DraggingIcon.AddComponent<RawImage>();
            im.raycastTarget = false;
            im.texture = equipmentItem[index].GetIcon();
            im.SetNativeSize();
            return true;
        }
        // Any other start point is a bag drag; the bag sets the direction and dragProps.
        return packageItem.OnBeginDrag(ref m_DraggingIcon, index, ref iCurrDragDir, ref dragProps);
    }
    /* 穿脱装备，只能是一件件脱下 */
    private void OnDrop(int index, int pos) {
        if (iCurrDragDir < 0) {
            return;
        }
        if (iCurrDragDir == DragDropController.OTHER_TO_PACKAGE) {
            // Slot-to-slot drops are ignored, and a full bag blocks unequipping.
            if (pos != DragDropController.DROP_AREA) {
                Debuger.Log("装备间拖无效");
                return;
            }
            if (PropsManager.IsFull) {
                Control.guiManager.OpenGUI(new TipsInfoGUI(2f, S._("背包已满")));
                return;
            }
            Control.playerManager.DemountEquipment(iDragIndex);
        } else {
            // A bag drag must land on the slot area; only equipment is equipped, into its
            // small-type slot, which is then selected silently.
            if (pos != DragDropController.DRAG_AREA && pos != DragDropController.ALL_DRAG_AREA) {
                Debuger.Log("背包间拖无效");
                return;
            }
            if (dragProps.iBigType == EPropType.Equipment) {
                Control.playerManager.EquipEquipment(dragProps);
                SelectedItem(equipmentItem[dragProps.iSmallType], PlayerManager.Equipment[dragProps.iSmallType],false);
            } else {
                Debuger.Log("需求装备");
            }
        }
        // Plays on every drop that reaches here, including a non-equipment drop that only logged.
        Control.audioManager.PlaySound("ui/yx_tuozhuai", 0f, 0f);
    }
    #endregion

    public override void Free() {
        uiPlayerAttrItem.Free();
        packageItem.Free();
        propsInfoItem.Free();
        FreeEquipmentIcon();
        // Must unsubscribe, or the player manager keeps calling ModifyAttr on a freed screen.
        PlayerManager.onEquipmentChange -= ModifyAttr;
        model.Free();
        // Restores the position saved in the constructor, but only if the player position object
        // still exists.
        if (PlayerManager.currPlayerPos != null) {
            PlayerManager.currPlayerPos.CurrPosition = playerPos;
        }
    }

    private void FreeEquipmentIcon() {
        for (int i = 0; i < PlayerManager.Equipment.Length; i++) {
            if (PlayerManager.Equipment[i] == null) {
                continue;
            }
            // Only icons that were actually loaded are cleared and freed by strIcon, so unloaded
            // icons are never freed.
            if (PlayerManager.Equipment[i].icon != null) {
                PlayerManager.Equipment[i].icon = null;
                Resource.FreeIcon(PlayerManager.Equipment[i].strIcon);
            }
        }
    }

}
