using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bag grid: one cell per bag place, filled with the bag's props in order and locked past the
/// places bought. A press selects a prop and shows it in the info panel; a press on a locked cell
/// offers to buy more places. The cells are the drag area of the screen's DragDropController.
/// </summary>
public class UIPackageItem : UIBaseItem
{
    public delegate void OnSelectedItem(Props props);

    const int LINE_COUNT = 5;
    const float CELL_SIZE = 90f;

    /// <summary>
    /// The equipped piece that another screen took into its slot; it is shown as taken.
    /// </summary>
    public static Props focusEquipment;

    public OnSelectedItem onSelectedItem;

    private UIPropsInfoItem propsInfoItem;
    private Transform bagList;
    private Button btn_sell;
    private GameObject packageBagItem;
    private List<UIPackagePropItem> cellList = new List<UIPackagePropItem>();
    /// <summary>
    /// The props in the cells, in cell order; equipped gear comes first when it is listed.
    /// </summary>
    private List<Props> propsList = new List<Props>();
    private UIPackagePropItem selectedItem;
    private bool showEquipment;
    private bool toSell;
    private bool isOtherGUI;

    /// <summary>
    /// isOtherGUI: the bag is a part of another screen (enchant, gild, reform, store), which has no
    /// one-key sell.
    /// </summary>
    public UIPackageItem(IGUI gui, Transform trans, UIPropsInfoItem info, bool is_other_gui)
        : base(gui, trans)
    {
        propsInfoItem = info;
        isOtherGUI = is_other_gui;
        bagList = trans.FindChild("Bag_List");
        btn_sell = GameTools.GetComponent<Button>(trans, "Btn_yijianchushou");
        btn_sell.gameObject.SetActive(!isOtherGUI);
        btn_sell.onClick.AddListener(OnKeySell);
        packageBagItem = Resources.Load("Layout/Items/PackageBagItem") as GameObject;
    }

    /// <summary>
    /// The cell copied for each bag place and for the equipment slots.
    /// </summary>
    public GameObject PackageBagItem
    {
        get { return packageBagItem; }
    }

    public void InitAttr()
    {
        InitAttr(true, false);
    }

    /// <summary>
    /// show_equipment: the worn gear is listed before the bag, for screens that work on gear.
    /// to_sell: a selected prop is marked with its sell price.
    /// </summary>
    public void InitAttr(bool show_equipment, bool to_sell)
    {
        showEquipment = show_equipment;
        toSell = to_sell;
        PropsManager.onPackageChange += ModifyPropsList;
        ModifyPropsList();
    }

    /// <summary>
    /// Builds the cells again from the bag; the drag areas follow the cells.
    /// </summary>
    public void ModifyPropsList()
    {
        UnSelectedItem();
        propsList.Clear();
        if (showEquipment)
        {
            for (int i = 0; i < PlayerManager.Equipment.Length; i++)
            {
                if (PlayerManager.Equipment[i] != null && PlayerManager.Equipment[i] != focusEquipment)
                {
                    propsList.Add(PlayerManager.Equipment[i]);
                }
            }
        }
        propsList.AddRange(PropsManager.AllProps);

        int count = Mathf.Max(PropsManager.MaxPackageCount + (propsList.Count - PropsManager.AllProps.Count), propsList.Count);
        for (int i = 0; i < count; i++)
        {
            UIPackagePropItem cell = i < cellList.Count ? cellList[i] : AddCell(i);
            cell.Index = i;
            if (i < propsList.Count)
            {
                Props prop = propsList[i];
                if (prop.icon == null)
                {
                    prop.icon = Resource.GetIcon(prop.strIcon, 60, 60);
                }
                UIPackagePropItem.ModifyGameItemAttr(cell, prop, () => SelectedItem(cell, prop));
            }
            else
            {
                cell.Nonuse();
                if (i >= PropsManager.UnlockPackageCount + (propsList.Count - PropsManager.AllProps.Count))
                {
                    cell.SetIsLock(true);
                    cell.AddOnClickListen(UnlockPackage);
                }
            }
        }
        for (int i = cellList.Count - 1; i >= count; i--)
        {
            GameObject.Destroy(cellList[i].RectTrans.gameObject);
            cellList.RemoveAt(i);
        }
        DragDropController dragDropController = uiLayout.GameObject.GetComponentInChildren<DragDropController>();
        if (dragDropController != null)
        {
            dragDropController.ModifyArea();
        }
    }

    UIPackagePropItem AddCell(int index)
    {
        GameObject go = GameObject.Instantiate(packageBagItem);
        go.transform.SetParent(bagList, false);
        go.transform.localPosition = new Vector3((index % LINE_COUNT - (LINE_COUNT - 1) * 0.5f) * CELL_SIZE, -(index / LINE_COUNT) * CELL_SIZE, 0);
        UIPackagePropItem cell = new UIPackagePropItem(uiLayout, go.transform);
        cellList.Add(cell);
        return cell;
    }

    void SelectedItem(UIPackagePropItem cell, Props prop)
    {
        Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
        if (selectedItem != null)
        {
            selectedItem.SetSelected(false, toSell);
        }
        selectedItem = cell;
        selectedItem.SetSelected(true, toSell);
        propsInfoItem.ModifyProps(prop);
        if (onSelectedItem != null)
        {
            onSelectedItem(prop);
        }
    }

    public void UnSelectedItem()
    {
        if (selectedItem != null)
        {
            selectedItem.SetSelected(false, toSell);
            selectedItem = null;
        }
    }

    /// <summary>
    /// Accepts a drag from a cell that holds a prop: the icon follows the pointer and the drag
    /// direction is 1, from the bag.
    /// </summary>
    public bool OnBeginDrag(ref GameObject icon, int index, ref int dragDir, ref Props dragged)
    {
        if (index >= propsList.Count)
        {
            return false;
        }
        dragged = propsList[index];
        dragDir = DragDropController.PACKAGE_TO_OTHER;
        icon = new GameObject("icon");
        icon.transform.SetParent(uiLayout.Canvas.transform, false);
        icon.transform.SetAsLastSibling();
        RawImage image = icon.AddComponent<RawImage>();
        image.raycastTarget = false;
        image.texture = dragged.icon;
        image.SetNativeSize();
        return true;
    }

    void UnlockPackage()
    {
        int type = 0;
        int value = 0;
        PropsManager.GetUnlockPackageConsume(ref type, ref value);
        Control.guiManager.OpenGUI(new QuestionGUI(S._("是否开启新的背包格子?"), new UnlockPackageQuestion(type, value), type, value));
    }

    /// <summary>
    /// Offers to sell every prop in the bag that is neither locked nor worn.
    /// </summary>
    void OnKeySell()
    {
        Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
        List<Props> list = new List<Props>();
        int gold = 0;
        for (int i = 0; i < PropsManager.AllProps.Count; i++)
        {
            Props prop = PropsManager.AllProps[i];
            if (prop.Lock || prop.hadEquipment)
            {
                continue;
            }
            list.Add(prop);
            gold += prop.SellValue * prop.iCurrStack;
        }
        if (list.Count == 0)
        {
            Control.guiManager.OpenGUI(new TipsInfoGUI(2f, S._("没有可出售的物品")));
            return;
        }
        Control.guiManager.OpenGUI(new QuestionGUI(string.Format(S._("确定出售{0}件物品?"), list.Count), new OnKeySellQuestion(list, gold), (int)EComsumeType.EGold, gold));
    }

    /// <summary>
    /// Releases the bag's icons; the cells go with the screen.
    /// </summary>
    public override void Free()
    {
        PropsManager.onPackageChange -= ModifyPropsList;
        for (int i = 0; i < PropsManager.AllProps.Count; i++)
        {
            if (PropsManager.AllProps[i].icon != null)
            {
                PropsManager.AllProps[i].icon = null;
                Resource.FreeIcon(PropsManager.AllProps[i].strIcon);
            }
        }
    }
}
