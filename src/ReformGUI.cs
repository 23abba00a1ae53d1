/*
 * Runs an equipment-reforming panel: an item dragged from the package into the reform slot becomes
 * mainProp, its extra attributes are listed as rows, and the player picks one row to reroll for a
 * fee. Drags are split between OnBeginDrag and OnDrop. OnBeginDrag records where the drag started
 * in iCurrDragDir and dragProps, and OnDrop moves the item into or out of the slot. After each
 * change, CheckReformConditon decides whether the fee and the reform button are shown. An
 * unequipped item in the slot is taken out of the package, so it is handed back when it is
 * swapped, dragged out, or the panel closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ReformGUI : IGUI
{
    private UIPackageItem packageItem;
    private UIPropsInfoItem propsInfoItem;
    private DragDropController dragDropController;
    private RectTransform outRect;// 点击背景执行关闭UI操作
    private Vector2 clickPos;

    private UIPackagePropItem mainItem;

    /// <summary>
    /// Item currently in the reform slot, or null when the slot is empty. When its hadEquipment is
    /// false it has been removed from the package, so each path that clears or replaces it first
    /// returns it with PropsManager.HandleGetProps.
    /// </summary>
    private Props mainProp;

    Button btn_reform; //改造按钮
    /// <summary>
    /// Index into mainProp.assistAttr of the attribute to reroll. The value -1 means none is
    /// chosen, which keeps the reform button hidden.
    /// </summary>
    private int iSelectedIndex;
    private Text txt_des;
    private Text txt_consume; //消耗个数
    private Text txt_consume_des;
    private Image img_consume;//消费类型图标
    List<UIReformAttrItem> itemList;
    UILayoutGroup attrLayoutGroup;
    Transform reformMoudle;
    /// <summary>
    /// Fee currency reported by PropsManager.CheckRemouldConsume, used both for the affordability
    /// check and for the charge.
    /// </summary>
    byte consumeType;
    private int consumValue;
    /// <summary>
    /// Mask chosen once in Init, from 0 to 1999, which ConsumeValue XORs with the stored fee.
    /// </summary>
    private int RandomValue;

    private UIReformAttrItem selectedAttrItem;//保存当前选中的条目

    public override void Init()
    {
        iUiId = GUIDef.GUI_ReformGUI;
        isFullScreen = true;
        itemList = new List<UIReformAttrItem>();
        reformMoudle = trans.FindChild("ReformMoudle");

        //换装备图标显示
        PlayerManager.LoadEquipmentIcon();

        propsInfoItem = new UIPropsInfoItem(this, trans.FindChild("PropsInfoItem"));

        packageItem = new UIPackageItem(this, trans.FindChild("PackageItem"), propsInfoItem,true);

        //显示背包中的种类
        packageItem.InitAttr(true, false);
        dragDropController = trans.GetComponent<DragDropController>();
        dragDropController.ModifyArea();
        dragDropController.onBeginDrag = OnBeginDrag;
        dragDropController.onDrop = OnDrop;
        // The mask is set before ConsumeValue is first written in CheckReformConditon, because a
        // value stored under one mask reads back wrong under another.
        RandomValue = Random.Range(0, 2000);
        outRect = GameTools.GetComponent<RectTransform>(trans, "outRect");
        txt_des = GameTools.GetComponent<Text>(reformMoudle, "Txt_miaoshuwenzi");
        txt_consume = GameTools.GetComponent<Text>(reformMoudle, "Txt_xiaohao");
        txt_consume_des = GameTools.GetComponent<Text>(reformMoudle, "Txt_huafei");
        txt_consume_des.text = S._("花费");
        GameTools.GetComponent<Text>(reformMoudle, "Txt_gaizao").text = S._("装备洗炼");
        img_consume = GameTools.GetComponent<Image>(reformMoudle, "Img_zuanshixiaohaotubiao");
        attrLayoutGroup = GameTools.GetComponent<UILayoutGroup>(reformMoudle, "Attr_List");

        Transform reformArea = reformMoudle.FindChild("ReformArea");
        mainItem = new UIPackagePropItem(this, reformArea.FindChild("MainProp"));
        btn_reform = GameTools.GetComponent<Button>(reformMoudle, "Btn_gaizaoanniu");
        // The button is only active after CheckReformConditon has found both an item and a chosen
        // attribute. The handler checks the fee first and stops if it is short. Otherwise it
        // rerolls the attribute at iSelectedIndex, charges the fee, rebuilds the rows and checks
        // the condition again.
        btn_reform.onClick.AddListener(() =>
        {
            Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
            //检测消费数值
            if (!PropsManager.CheckHadEnoughProps(consumeType, ConsumeValue, true))
            {
                return;
            }
            //条件达成，执行
            PropsManager.RemouldEquipment(ref mainProp, iSelectedIndex);
            PropsManager.HandleUsePropsByTemplateId(consumeType, ConsumeValue, S._("洗炼装备"));
            // Rebuilding also reloads iSelectedIndex from the item's iRemouldAssistAttrIndex, so
            // after a reform the rows show only the rerolled attribute as selected.
            ModifyGameItemAttr(mainItem, mainProp);
            CheckReformConditon();
            Statistics.OnMission(2,"洗炼装备", "成功");
            Control.guiManager.OpenGUI(new TipsInfoGUI(2, S._("洗炼成功!")));
        });

        outRect = GameTools.GetComponent<RectTransform>(trans,"outRect");

        Control.mySceneManager.mainCameraScript.FixedUIView();

        // With no item in the slot yet, this shows the prompt text and hides the fee and the
        // button.
        CheckReformConditon();
    }

    /// <summary>
    /// 检查改造条件是否满足，改变改造UI
    /// </summary>
    void CheckReformConditon()
    {
        // Two guards run in order: an empty slot, then no chosen attribute. Each shows its own
        // prompt with the fee hidden, and only when both pass is the fee computed and displayed.
        if(mainProp == null) {
            txt_des.text = S._("请放入装备");
            ShowReformInfo(false);
            return;
        }
        if (iSelectedIndex == -1)
        {
            txt_des.text = S._("请选择一项属性进行洗炼");
            ShowReformInfo(false);
            return;
        }

        //装备需要消耗什么材料，消耗多少
        int consumeValue = 0;
        // The fee type and amount come back through ref. The amount is then stored masked through
        // ConsumeValue.
        PropsManager.CheckRemouldConsume(mainProp, ref consumeType, ref consumeValue);
        ConsumeValue = consumeValue;

        // The icon index is clamped so the lookup stays in range: an out-of-range type shows the
        // nearest icon, while the fee is still checked and charged on the type reported.
        img_consume.sprite = CommonTexture.EconomicIcon[Mathf.Clamp(consumeType, 0, CommonTexture.EconomicIcon.Length - 1)];

        txt_consume.text = ConsumeValue.ToString();

        ShowReformInfo(true);
    }

    /// <summary>
    /// 消耗数值，异或处理
    /// </summary>
    /// <value>The consume value.</value>
    private int ConsumeValue
    {
        // Stores the fee XORed with RandomValue, so the field never holds the plain number. XOR
        // undoes itself: with a mask of 5, setting 12 stores 9, and reading 9 returns 12.
        get 
        {
            return consumValue ^ RandomValue;
        }
        set
        {
            consumValue = value ^ RandomValue;
        }
    }

    //装备改造信息显示（条件达成之前的显示）
    void ShowReformInfo(bool active)
    {
        // The prompt text and the fee group are shown in turn, never both. Passing false shows
        // only the prompt; passing true hides it and shows the button, count, label and icon.
        if (!active)
        {
            //不显示消耗的信息
            btn_reform.gameObject.SetActive(false);
            txt_consume.enabled = false;
            txt_consume_des.enabled = false;
            img_consume.enabled = false;
            txt_des.enabled = true;
        }
        else
        {
            //显示消耗信息
            btn_reform.gameObject.SetActive(true);
            txt_consume.enabled = true;
            txt_consume_des.enabled = true;
            img_consume.enabled = true;
            txt_des.enabled = false;
        }
    }

    public override void Action()
    {
        // Clicks are ignored while another GUI has focus. A left click landing inside outRect
        // closes this panel through GUIEvent.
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

    /// <summary>
    /// 选中,显示相关属性等操作，安装这个gui的需求，自己写函数
    /// </summary>
    /// <param name="item"></param>
    void SelectedItem(UIReformAttrItem item)
    {
        // At most one row is highlighted: the previous one is cleared before the new one is stored
        // and marked. Passing null just clears the highlight.
        Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
        //上个选中的未选中，当前选中的保存，并选中
        if (selectedAttrItem != null)
        {
            selectedAttrItem.SetSelected(false);
        }
        selectedAttrItem = item;
        if (selectedAttrItem != null)
        {
            selectedAttrItem.SetSelected(true);
        }
    }

    /// <summary>
    /// 移除副属性组
    /// </summary>
    void RemoveAttrGroup()
    {
        // The highlight is dropped first so no freed row stays referenced. Every row is then
        // freed, and both the list and the layout group are emptied.
        if (selectedAttrItem != null)
        {
            selectedAttrItem.SetSelected(false);
            selectedAttrItem = null;
        }

        if (itemList.Count > 0)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].Free();
            }
        }
        itemList.Clear();
        attrLayoutGroup.ClearAllItem();
    }

    private void ModifyGameItemAttr(UIPackagePropItem item, Props prop)
    {
        // Updates the slot icon; the callback refreshes the info panel with the same item.
        UIPackagePropItem.ModifyGameItemAttr(item, prop, new UnityEngine.Events.UnityAction(() =>
        {
            propsInfoItem.ModifyProps(prop);
        }),false);
        
        item.SetSelected(true, false);

        // Old rows are removed before new ones are added, so rows never pile up across items.
        RemoveAttrGroup();
        propsInfoItem.ModifyProps(prop);//加载物品属性
        // A value of -1 means the item was never reformed.
        iSelectedIndex = prop.iRemouldAssistAttrIndex;
        //附加属性
        if (prop.assistAttr != null && prop.assistAttr.Length > 0)
        {
            // An unreformed item gets a click listener on every row, letting the player pick any
            // attribute. A reformed item gets no listeners and only its earlier index is marked,
            // so that attribute stays the only target.
            if (iSelectedIndex == -1)
            {
                //装备没有经过改造
                for (int i = 0; i < prop.assistAttr.Length; i++)
                {
                    GameObject groupItem = attrLayoutGroup.AddItem();
                    // uiItem is declared inside the loop, so each listener captures its own row
                    // and its own Index.
                    UIReformAttrItem uiItem = new UIReformAttrItem(groupItem.transform);

                    uiItem.Index = i;
                    uiItem.InitAttr(prop.assistAttr[i].ToString("{0}+{1}"));

                    //只添加未改造的装备提供选择选中属性
                    if(prop.iRemouldAssistAttrIndex == -1)
                    {
                        uiItem.AddOnClickListener(()=>{
                            iSelectedIndex = uiItem.Index;
                            SelectedItem(uiItem);
                            // Choosing a row re-runs the condition check so the fee and the button
                            // appear.
                            CheckReformConditon();
                        });
                    }
                    itemList.Add(uiItem);
                }
            }
            else
            {
                //经过改造
                for (int i = 0; i < prop.assistAttr.Length; i++)
                {
                    GameObject groupItem = attrLayoutGroup.AddItem();
                    UIReformAttrItem uiItem = new UIReformAttrItem(groupItem.transform);

                    uiItem.Index = i;
                    uiItem.InitAttr(prop.assistAttr[i].ToString("{0}+{1}"));

                    if(prop.iRemouldAssistAttrIndex == i)
                    {
                        uiItem.SetSelected(true);
                    }
                    itemList.Add(uiItem);
                }
            }
        }

    }

    //为了确保能够重新摆置位置，这里返回 true
    private bool OnBeginDrag(ref GameObject m_DraggingIcon, int index, int pos, Transform clickTrans)
    {
        // Reset first so that a refused drag leaves OnDrop doing nothing. For a drag from the
        // package, the package panel fills iCurrDragDir and dragProps through ref. A drag from the
        // slot is refused while the slot is empty; otherwise a copy of the item icon with
        // raycastTarget off is placed on top of the canvas.
        iCurrDragDir = -1;
        if(pos == DragDropController.DRAG_AREA)
        {//背包起拖
            return packageItem.OnBeginDrag(ref m_DraggingIcon,index,ref iCurrDragDir,ref dragProps);
        }else
        {//改造区域起拖
            if (mainProp == null) return false;
            iCurrDragDir = DragDropController.OTHER_TO_PACKAGE;
            m_DraggingIcon = new GameObject("icon");
            m_DraggingIcon.transform.SetParent(Canvas.transform, false);
            m_DraggingIcon.transform.SetAsLastSibling();
            RawImage rawimg = m_DraggingIcon.AddComponent<RawImage>();
            rawimg.raycastTarget = false;
            rawimg.texture = mainProp.icon;
            rawimg.SetNativeSize();

            return true;
        }   
    }

    /// <summary>
    /// Item picked up from the package, set by packageItem.OnBeginDrag and read by OnDrop.
    /// </summary>
    private Props dragProps;

    /// <summary>
    /// 起拖方向 1 背包中 0 改造主栏
    /// </summary>
    int iCurrDragDir = -1;

    void OnDrop(int index,int pos)
    {
        // A negative value means the drag start was refused or never recorded.
        if (iCurrDragDir < 0) return;

        // A package drag only counts when dropped on the reform area, and only equipment is
        // accepted.
        if( iCurrDragDir == DragDropController.PACKAGE_TO_OTHER )
        {//背包中起拖
            if (pos != DragDropController.DROP_AREA)
            {
                //改造背包失败，要求拖拽到改造区域
                Debuger.Log("背包间拖无效");
                return;
            }
            //处理背包 处理改造区域
            //改造区域，如果不是装备，需要返闭背包
            if (dragProps.iBigType == EPropType.Equipment)
            {   
                // An unequipped item already in the slot is returned to the package before it is
                // replaced.
                if (mainProp != null && !mainProp.hadEquipment)
                {
                    PropsManager.HandleGetProps(mainProp);
                }
                mainProp = dragProps;
                //选中的属性
                if (mainProp.iRemouldAssistAttrIndex >= 0)
                {
                    iSelectedIndex = mainProp.iRemouldAssistAttrIndex;
                }else
                {
                    iSelectedIndex = -1;
                }
                
                ModifyGameItemAttr(mainItem, dragProps);
                // An unequipped item leaves the package list while it sits in the slot. An
                // equipped one stays in the list and is marked as the package's focus equipment
                // instead.
                if (!mainProp.hadEquipment)
                {
                    UIPackageItem.focusEquipment = null;
                    PropsManager.DelProp(dragProps);
                }
                else
                {
                    UIPackageItem.focusEquipment = mainProp;
                }
                packageItem.ModifyPropsList();
            }
            else
            {
                Debuger.Log("需求装备");
            }
        }else
        {//改造栏起拖
            // A drag from the slot only does something when dropped outside the reform area. The
            // slot is cleared, an unequipped item goes back to the package, an equipped one loses
            // its focus mark, and the rows are removed.
            if (pos == DragDropController.DROP_AREA)
            {
                Debuger.Log("洗练区域无效");
                return;
            }
            mainItem.Nonuse();
            if (!mainProp.hadEquipment)
            {
                PropsManager.HandleGetProps(mainProp);
            }else
            {
                UIPackageItem.focusEquipment = null;
                packageItem.ModifyPropsList();
            }
            mainProp = null;
            RemoveAttrGroup();
           
        }

        // This runs for every drop that gets this far, including a refused non-equipment drop, so
        // the prompt always matches the slot.
        CheckReformConditon();
        Control.audioManager.PlaySound("ui/yx_tuozhuai", 0, 0);
    }

    /// <summary>
    /// Besides closing, this panel can open the store; any other event id only plays the click
    /// sound.
    /// </summary>
    public override void GUIEvent(int eventType)
    {
        Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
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

    public override void Open()
    {
        base.Open();
        Control.audioManager.PlaySound("ui/yx_jiemian", 0, 0);
    }

    /// <summary>
    /// Frees both panels and returns any unequipped item still in the slot. It then clears the
    /// focus mark and the equipment icons and recomputes the current player's attributes.
    /// </summary>
    public override void Close()
    {
        propsInfoItem.Free();
        packageItem.Free();
        HandleTempProp();
        UIPackageItem.focusEquipment = null;
        PlayerManager.FreeEquipmentIcon();
        Control.playerManager.CalcPlayersAttr(ref PlayerManager.currPlayer, false);
        Control.audioManager.PlaySound("ui/yx_jiemian", 0, 0);
    }

    /// <summary>
    /// Equipped items never left the package, so only an unequipped one needs handing back.
    /// </summary>
    public void HandleTempProp()
    {
        if (mainProp != null && !mainProp.hadEquipment)
        {
            PropsManager.HandleGetProps(mainProp);
        }
    }

}
