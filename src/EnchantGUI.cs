/*
 * Runs the full-screen enchanting screen. The player drags an equipment item into the main slot
 * and up to three enchant materials into the side slots, sees the predicted attribute results, and
 * spends energy to enchant. Drags begin in OnBeginDrag, which either hands off to the package view
 * or picks the prop from a slot, and end in OnDrop, which moves props between the package and the
 * slots and then calls CheckEnchantConditon. That check asks PropsManager for the affects and the
 * cost, fills the attribute rows and rate bars, and lets ShowEnchantInfo decide whether the
 * enchant button appears. Props held in the slots go back to the package when the screen closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using ComponentEngine;
using System.Collections.Generic;

public class EnchantGUI : IGUI
{
    /// <summary>
    /// Three material slots. enchantPropList and additionItem use this length, and slot i is drag
    /// index i+1.
    /// </summary>
    private const int MAX_ADDITION_COUNT = 3;
    /// <summary>
    /// Number of attribute rows and rate bars; AttrList and EnchantRate each need at least this
    /// many children.
    /// </summary>
    private const int MAX_ATTR_COUNT = 6;

    //第一个包裹
    private UIPackageItem packageItem;
    
    //道具信息
    private UIPropsInfoItem propsInfoItem;

    private DragDropController dragDropController;

    //第一个包裹和附魔界面间的初始物品
    private UIPackagePropItem mainItem;
    private UIPackagePropItem[] additionItem;

    /// <summary>
    /// Equipment in the main slot, or null. When it is not equipped it has been removed from the
    /// package and has to be returned.
    /// </summary>
    private Props mainProp;
    /// <summary>
    /// Holds the cost XORed with RandomValue; read and write it only through ConsumeValue.
    /// </summary>
    private int consumValue;
    private int RandomValue;

    private int enchantPropIndex;
    /// <summary>
    /// Materials per slot, null when empty. They stay out of the package until they are returned or
    /// used up.
    /// </summary>
    private Props[] enchantPropList;

    private Button btn_enchant;

    private RectTransform outRect;
    private Vector2 clickPos;

    private Text txt_des;
    private Text txt_consume;

    //分出附魔的区域
    private Transform enchantMoudle;
    private UIEnchantAttrItem[] uiEnchantAttrItem;
    private UIEnchantRateItem[] uiEnchantRateItem;
    private List<EnchantAffect> affectList;
    private float enchantRateAreaWidth;

    private Props dragProps;
    /// <summary>
    /// Index from OnBeginDrag: 0 is the main slot and 1 to 3 are the material slots; for drags from
    /// the package it is the package index.
    /// </summary>
    private int iDragIndex;

    /// <summary>
    /// Direction chosen when a drag starts; -1 means the drag was refused, and OnDrop then ignores
    /// it.
    /// </summary>
    private int iCurrDragDir = -1;

    public EnchantGUI()
    { }

    public override void Init()
    {
        iUiId = GUIDef.GUI_EnchantGUI;
        isFullScreen = true;
        // Must be set before the first ConsumeValue write below, because the setter masks with it.
        RandomValue = UnityEngine.Random.Range(0, 5000);

        //为了显示enchant 和 装备一样，就用同样规格的项
        PlayerManager.LoadEquipmentIcon();
        ConsumeValue = 0;

        enchantMoudle = trans.FindChild("EnchantMoudle");

        propsInfoItem = new UIPropsInfoItem(this, trans.FindChild("PropsInfoItem"));
        
        packageItem = new UIPackageItem(this, trans.FindChild("PackageItem"), propsInfoItem, true);
        packageItem.InitAttr();

        dragDropController = trans.GetComponent<DragDropController>();
        dragDropController.ModifyArea();
        dragDropController.onBeginDrag = OnBeginDrag;
        dragDropController.onDrop = OnDrop;

        
        txt_des = GameTools.GetComponent<Text>(enchantMoudle, "Txt_fangrucailiao");

        //点击区域关闭
        outRect = GameTools.GetComponent<RectTransform>(trans, "outRect");
        txt_consume = GameTools.GetComponent<Text>(enchantMoudle, "Txt_xiaohao");
        GameTools.GetComponent<Text>(enchantMoudle, "Txt_fumo").text = S._("附魔");
        btn_enchant = GameTools.GetComponent<Button>(enchantMoudle, "Btn_dianshichengjin");

        enchantPropList = new Props[MAX_ADDITION_COUNT];
        additionItem = new UIPackagePropItem[MAX_ADDITION_COUNT];

        //实际附魔属性
        uiEnchantAttrItem = new UIEnchantAttrItem[MAX_ATTR_COUNT];
        //属性丰富值
        uiEnchantRateItem = new UIEnchantRateItem[MAX_ATTR_COUNT];
        
        
        
        Transform attrParent = enchantMoudle.FindChild("AttrList");
        Transform rateParent = enchantMoudle.FindChild("EnchantRate");

        for (int i = 0; i < MAX_ATTR_COUNT; i++)
        {
            uiEnchantAttrItem[i] = new UIEnchantAttrItem(attrParent.GetChild(i));
            uiEnchantAttrItem[i].Nonuse();
        }
        for (int i = 0; i < MAX_ATTR_COUNT; i++)
        {
            uiEnchantRateItem[i] = new UIEnchantRateItem(rateParent.GetChild(i));
            uiEnchantRateItem[i].Nonuse();
        }

        Transform enchantArea = enchantMoudle.FindChild("EnchantArea");

        mainItem = new UIPackagePropItem(this, enchantArea.FindChild("MainProp"));
        additionItem[0] = new UIPackagePropItem(this, enchantArea.FindChild("FirEnchant"));
        additionItem[1] = new UIPackagePropItem(this, enchantArea.FindChild("SecEnchant"));
        additionItem[2] = new UIPackagePropItem(this, enchantArea.FindChild("ThrEnchant"));

        btn_enchant.onClick.AddListener(delegate()
        {
            // mainProp is passed by ref, so the call may replace the slot's prop before the info
            // panel refreshes.
            if (PropsManager.EnchantEquipment(ref mainProp, affectList))
            {
				Control.audioManager.PlaySound("ui/sg_yx_shengji");
                Control.guiManager.OpenGUI(new TipsInfoGUI(2.0f, S._("附魔成功!!")));
            }
            else
            {
                Control.guiManager.OpenGUI(new TipsInfoGUI(2.0f, S._("附魔失败!!")));
            }

            // Energy is spent whether enchanting succeeded or failed.
            PlayerManager.currPlayerFightAttr.ChangeAttribute(ComponentEngine.EnumAttrType.iCurEnergy, 
                                                              -ConsumeValue);

            propsInfoItem.ModifyProps(mainProp);

            // Materials are cleared from the slots without HandleGetProps, so they are not
            // returned to the package.
            for (int j = 0; j < enchantPropList.Length; j++)
            {
                additionItem[j].Nonuse();
                enchantPropList[j] = null;
            }

            for (int i = 0; i < uiEnchantAttrItem.Length; i++)
            {
                uiEnchantAttrItem[i].Nonuse();
            }
            for (int i = 0; i < uiEnchantRateItem.Length; i++)
            {
                uiEnchantRateItem[i].Nonuse();
            }

            // mainProp is still set, so this shows the prompt for new materials.
            CheckEnchantConditon();
        });

        // Rate bar widths are scaled against the width of the description text's rect.
        enchantRateAreaWidth = txt_des.rectTransform.rect.width;
        CheckEnchantConditon();
        Control.mySceneManager.mainCameraScript.FixedUIView(targetRotation: 1.0f, resetTime: 0.8f, targetZ:6);
    }

    //检测附魔
    private void CheckEnchantConditon()
    {
        // With no equipment, or with all three material slots empty, the rows and bars are hidden
        // and only the prompt shows.
        if (mainProp == null)
        {
            // 放入装备
            txt_des.text = S._("请放入装备");
            
            ShowEnchantInfo(false);
            for (int i = 0; i < uiEnchantAttrItem.Length; i++)
            {
                uiEnchantAttrItem[i].Nonuse();
                uiEnchantRateItem[i].Nonuse();
            }

            return;
        }

        if (enchantPropList[0] == null
            && enchantPropList[1] == null
            && enchantPropList[2] == null)
        {
            txt_des.text = S._("请放入附魔材料");

            ShowEnchantInfo(false);
            for (int i = 0; i < uiEnchantAttrItem.Length; i++)
            {
                uiEnchantAttrItem[i].Nonuse();
                uiEnchantRateItem[i].Nonuse();
            }
            return;
        }

        //重新检差附魔结果
        int consum = 0;
        float barX = 0;
        float width = 0;
        // consum is filled by the call, and it is stored below even when the list is null.
        affectList = PropsManager.CheckEnchantEuipment(mainProp, enchantPropList, ref consum);
        if (affectList != null)
        {
            for (int i = 0; i < uiEnchantAttrItem.Length; i++)
            {
                if (i >= affectList.Count)
                {
                    uiEnchantAttrItem[i].Nonuse();
                    uiEnchantRateItem[i].Nonuse();
                }
                else
                {
                    uiEnchantAttrItem[i].Active();
                    uiEnchantAttrItem[i].SetAttr(affectList[i].ToString());

                    uiEnchantRateItem[i].Active();
                    // iShowRate is in tenths of a percent, so 250 shows 25%.
                    uiEnchantRateItem[i].SetRate(string.Format("{0}%", affectList[i].iShowRate * 0.1f));

                    // Bars sit side by side. With rates 250 and 500 and a 200-wide area, the
                    // widths are 50 and 100, placed at x 0 and 50; rates summing to 1000 fill the
                    // whole area.
                    width = enchantRateAreaWidth * affectList[i].iShowRate * 0.001f;
                    uiEnchantRateItem[i].SetWidth(width);
                    uiEnchantRateItem[i].SetX(barX);
                    barX += width;
                }
            }
        }

        // The cost text and the energy check in ShowEnchantInfo both read this value, so it must
        // be stored before ShowEnchantInfo runs.
        ConsumeValue = consum;
        txt_consume.text = ConsumeValue.ToString();

        ShowEnchantInfo(true);
    }
    //记录数值
    private int ConsumeValue
    {
        get
        {
            return consumValue ^ RandomValue;
        }
        set
        {
            consumValue = value ^ RandomValue;
        }
    }

    private void ModifyGameItemAttr(UIPackagePropItem item, Props prop)
    {
        // The callback passed on shows this prop in the info panel again; it is also shown at once
        // below.
        UIPackagePropItem.ModifyGameItemAttr(item, prop, delegate()
        {
                    
            propsInfoItem.ModifyProps(prop);
        });

        propsInfoItem.ModifyProps(prop);
        item.SetSelected(true);
    }

    private void ShowEnchantInfo(bool active)
    {
        if (!active)
        {
            btn_enchant.gameObject.SetActive(false);
            txt_consume.enabled = false;
            txt_des.enabled = true;
        }
        else
        {
            txt_des.enabled = false;
            // With too little energy the button is hidden, and a tip opens every time this runs.
            if (PlayerManager.currPlayerFightAttr.iCurrEnergy >= ConsumeValue)
            {
                btn_enchant.gameObject.SetActive(true);
            }
            else
            {
                btn_enchant.gameObject.SetActive(false);
                Control.guiManager.OpenGUI(new TipsInfoGUI(2.0f, S._("魔法值不足!!")));
            }
            txt_consume.enabled = true;
        }
    }

    #region 拖动处理

    private bool OnBeginDrag(
            ref GameObject m_DraggingIcon,  //拖动的对象,如果开始拖无效，设为null
            int index,                      //开始拖动的图标索引
            int pos,                        //点击区域
            Transform clickTrans)           //点击图标对象
    {

        iCurrDragDir = -1;
        iDragIndex = index;
        
        // Drags that start in the package are handled by packageItem, which sets iCurrDragDir and
        // dragProps through the refs.
        if (pos == DragDropController.DRAG_AREA)
        {
            return packageItem.OnBeginDrag(ref m_DraggingIcon, index, ref iCurrDragDir, ref dragProps);  
        }

        //附魔弹出界面

        if (iDragIndex == 0)
        {
            if (mainProp == null)
            {
                //拖动无装备
                return false;
            }
            dragProps = mainProp;
        }
        else
        {
            // The material slot index is shifted by one because index 0 is the main slot.
            if (enchantPropList[index-1] == null)
            {
                //拖动无附魔
                return false;
            }
            dragProps = enchantPropList[index-1];
        }

        
        iCurrDragDir = DragDropController.OTHER_TO_PACKAGE;

        // The drag icon is parented to the canvas and moved last so it draws over the other UI.
        // raycastTarget is off so it does not block raycasts under the pointer.
        m_DraggingIcon = new GameObject("icon");
        m_DraggingIcon.transform.SetParent(Canvas.transform, false);
        m_DraggingIcon.transform.SetAsLastSibling();
        RawImage img = m_DraggingIcon.AddComponent<RawImage>();
        img.raycastTarget = false;
        img.texture = dragProps.icon;
        img.SetNativeSize();
        
        return true;
    }
    private void OnDrop(int index, int pos)
    {
        // A refused drag left iCurrDragDir at -1.
        if (iCurrDragDir < 0)
        {
            return;
        }

        if (iCurrDragDir == DragDropController.PACKAGE_TO_OTHER)
        {
            // Dropping a package item anywhere but the enchant area does nothing.
            if (pos != DragDropController.DROP_AREA )
            {
                Debuger.Log("背包间拖无效");
                return;
            }

            //附魔区域
            if (index == 0)
            {
                if (dragProps.iBigType == EPropType.Equipment)
                {
                    // An unequipped item already in the slot goes back to the package before it is
                    // replaced; an equipped one never left it.
                    if (mainProp != null && mainProp.hadEquipment == false)
                    {
                        PropsManager.HandleGetProps(mainProp, false);
                    }

                    mainProp = dragProps;
                    ModifyGameItemAttr(mainItem, mainProp);
                    // Unequipped items are taken out of the package while they sit in the slot.
                    // Equipped ones stay in the package and are marked as the focused equipment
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
            }
            else
            {
                // Drop index 1 to 3 maps to material slot 0 to 2.
                enchantPropIndex = index - 1;
                if (dragProps.iBigType == EPropType.EEnchant)
                {
                    // If the same material is already in this slot, nothing changes. Otherwise the
                    // slot takes whatever HandleEnchantOrGildPropsChange returns for the old and
                    // the dragged material.
                    if (enchantPropList[enchantPropIndex] != null
                        && enchantPropList[enchantPropIndex].iTempleteId == dragProps.iTempleteId)
                    {
                        //已经有，数量为1,扔掉，相当于没动
                        return;
                    }

                    //处理添加附魔材料
                    enchantPropList[enchantPropIndex] =
                        PropsManager.HandleEnchantOrGildPropsChange(enchantPropList[enchantPropIndex], dragProps);

                    ModifyGameItemAttr(additionItem[enchantPropIndex], enchantPropList[enchantPropIndex]);
                    
                }
                else
                {
                    Debuger.Log("需求附魔材料");
                }
            }
        }
        else
        {
            // Any other non-negative direction is a drag out of a slot; dropping it back onto the
            // enchant area does nothing.
            if (pos == DragDropController.DROP_AREA)
            {
                Debuger.Log("附魔区域无效");
                return;
            }

            //从附魔界面添加
            if (iDragIndex == 0)
            {
                mainItem.Nonuse();

                // An unequipped main item is given back to the package; an equipped one only loses
                // its focus mark.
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
            else
            {
                // Drag index 1 to 3 maps back to material slot 0 to 2.
                PropsManager.HandleGetProps(enchantPropList[iDragIndex-1], false);

                enchantPropList[iDragIndex-1] = null;
                additionItem[iDragIndex-1].Nonuse();
            }
        }
        Control.audioManager.PlaySound("ui/yx_tuozhuai");
        CheckEnchantConditon();
    }    
    #endregion

    public override void GUIEvent(int eventType)
    {
        switch (eventType)
        {
            case GData.EVENT_CLOSE_GUI:
                {
                    Control.guiManager.CloseGUI(iUiId);
                }
                break;
            case MainGUI.EVENT_OPEN_StoreGUI:
                {
                    Control.guiManager.OpenGUI(new StoreGUI(null));
                }
                break;
        }
    }

    /// <summary>
    /// Gives back every prop the slots hold outside the package. Equipped main items are skipped
    /// because they never left it.
    /// </summary>
    public void HandleTempProp()
    {
        for (int i = 0; i < enchantPropList.Length; i++)
        {
            if (enchantPropList[i] != null)
            {
                PropsManager.HandleGetProps(enchantPropList[i], false);
            }
        }
        if(mainProp != null 
            && mainProp.hadEquipment == false)
        {
            PropsManager.HandleGetProps(mainProp, false);
        }
    }


    public override void Open()
    {
        base.Open();
        Control.audioManager.PlaySound("ui/yx_jiemian");
    }

    public override void Close()
    {
        propsInfoItem.Free();
        packageItem.Free();
        // Must run before enchantPropList is cleared, because it reads that array.
        HandleTempProp();
        PlayerManager.FreeEquipmentIcon();
        enchantPropList = null;
        UIPackageItem.focusEquipment = null;
        // 不管如何都是会发生变化的，所以
        Control.playerManager.CalcPlayersAttr(ref PlayerManager.currPlayer, false);

        Control.audioManager.PlaySound("ui/yx_jiemian");
    }

    public override void Action()
    {
        if (!isFocus)
        {
            return;
        }
        // Closes on release, and only when the release lands inside outRect.
        if (Control.inputManager.GetMouseButtonUp(0))
        {
            clickPos = Control.inputManager.MousePosition;
            if (RectTransformUtility.RectangleContainsScreenPoint(outRect, clickPos))
            {
                GUIEvent(GData.EVENT_CLOSE_GUI);
            }
        }
    }
}
