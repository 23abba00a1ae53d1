using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dungeon panel of the bag's consumables, one cell per kind with the count held; a cell is
/// dragged onto a quick slot. Counts follow the bag while the panel lives.
/// </summary>
public class UICanEquipPropsItem : UIBaseItem
{
    /// <summary>
    /// One kind of consumable and how many of it the bag holds; quick slots follow its count.
    /// </summary>
    public class Consumable
    {
        public delegate void OnValueChange(int value);

        public int iTemplate;
        public ESundriesType Type;
        /// <summary>
        /// What one use gives: health, energy, or the special power's id.
        /// </summary>
        public int Value;
        public Texture2D icon;
        public OnValueChange onValueChange;
        private string strIcon;
        private int count;

        public Consumable(Props prop, int count)
        {
            iTemplate = prop.iTempleteId;
            Type = (ESundriesType)prop.iSmallType;
            Value = prop.iFirParm;
            strIcon = prop.strIcon;
            icon = Resource.GetIcon(strIcon, 60, 60);
            this.count = count;
        }

        public int Count
        {
            get
            {
                return count;
            }
            set
            {
                count = value;
                if (onValueChange != null)
                {
                    onValueChange(count);
                }
            }
        }

        public void Free()
        {
            Resource.FreeIcon(strIcon);
        }
    }

    const float CELL_SIZE = 90f;

    public OnAddConsumable onAddConsumable;
    public delegate void OnAddConsumable(Consumable consumable);

    private Transform propsList;
    private List<Consumable> consumables = new List<Consumable>();
    private List<UIPackagePropItem> cells = new List<UIPackagePropItem>();
    private GameObject packageBagItem;

    public UICanEquipPropsItem(IGUI gui, Transform trans)
        : base(gui, trans)
    {
        propsList = trans.FindChild("Props_List");
        packageBagItem = Resources.Load("Layout/Items/PackageBagItem") as GameObject;
    }

    /// <summary>
    /// The controller whose drag area is this panel's cells.
    /// </summary>
    public DragDropController DragDropController { get; set; }

    public float PosY
    {
        get
        {
            return RectTrans.anchoredPosition.y;
        }
        set
        {
            RectTrans.anchoredPosition = new Vector2(RectTrans.anchoredPosition.x, value);
        }
    }

    public float Height
    {
        get { return RectTrans.sizeDelta.y; }
    }

    /// <summary>
    /// One cell per consumable kind in the bag.
    /// </summary>
    public void InitAttr()
    {
        Free();
        AddNewKinds(false);
        PropsManager.onPackageChange += OnPackageChange;
    }

    public Consumable GetConsumable(int template)
    {
        for (int i = 0; i < consumables.Count; i++)
        {
            if (consumables[i].iTemplate == template)
            {
                return consumables[i];
            }
        }
        return null;
    }

    void AddConsumable(Consumable consumable)
    {
        GameObject go = GameObject.Instantiate(packageBagItem);
        go.transform.SetParent(propsList, false);
        go.transform.localPosition = new Vector3(cells.Count * CELL_SIZE, 0, 0);
        UIPackagePropItem cell = new UIPackagePropItem(uiLayout, go.transform);
        cell.Active();
        cell.SetIsLock(false);
        cell.SetIsNew(false);
        cell.SetIcon(consumable.icon);
        cell.SetNumber(consumable.Count, false);
        consumable.onValueChange += value => cell.SetNumber(value, false);
        consumables.Add(consumable);
        cells.Add(cell);
        if (DragDropController != null)
        {
            DragDropController.ModifyArea();
        }
    }

    /// <summary>
    /// Counts follow the bag; a kind new to the bag gets a cell and is reported, so an empty quick
    /// slot of that kind fills again.
    /// </summary>
    void OnPackageChange()
    {
        for (int i = 0; i < consumables.Count; i++)
        {
            consumables[i].Count = PropsManager.GetPropsCount(consumables[i].iTemplate);
        }
        AddNewKinds(true);
    }

    /// <summary>
    /// A cell for each consumable kind in the bag that has none yet, reported when report is set.
    /// </summary>
    void AddNewKinds(bool report)
    {
        for (int i = 0; i < PropsManager.AllProps.Count; i++)
        {
            Props prop = PropsManager.AllProps[i];
            if (prop.iBigType == EPropType.ESundries && GetConsumable(prop.iTempleteId) == null)
            {
                Consumable consumable = new Consumable(prop, PropsManager.GetPropsCount(prop.iTempleteId));
                AddConsumable(consumable);
                if (report && onAddConsumable != null)
                {
                    onAddConsumable(consumable);
                }
            }
        }
    }

    /// <summary>
    /// Accepts a drag from a cell whose kind is still held.
    /// </summary>
    public bool OnBeginDrag(ref GameObject icon, int index, ref Consumable dragged)
    {
        if (index >= consumables.Count || consumables[index].Count <= 0)
        {
            return false;
        }
        dragged = consumables[index];
        icon = new GameObject("icon");
        icon.transform.SetParent(uiLayout.Canvas.transform, false);
        icon.transform.SetAsLastSibling();
        RawImage image = icon.AddComponent<RawImage>();
        image.raycastTarget = false;
        image.texture = dragged.icon;
        image.SetNativeSize();
        return true;
    }

    public override void Free()
    {
        PropsManager.onPackageChange -= OnPackageChange;
        for (int i = 0; i < cells.Count; i++)
        {
            GameObject.Destroy(cells[i].RectTrans.gameObject);
        }
        for (int i = 0; i < consumables.Count; i++)
        {
            consumables[i].Free();
        }
        cells.Clear();
        consumables.Clear();
    }
}
