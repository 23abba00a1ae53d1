/*
 * Shows a full-screen store of wares for one chapter in a recycling scroll list, beside the
 * player's bag and an item info panel, and sells a ware when its icon is dragged from the list
 * onto the bag. Init builds the shared ware list, loads icons and asks the scroller for one entry
 * per ware. The scroller then calls AddItem, UnuseItem and DelItem, which keep wareItemList
 * holding one wrapper per live slot together with its ware index. OnBeginDrag records the dragged
 * ware and OnDrop buys it, deleting the slot when HandleBuy returns true or updating its count
 * otherwise. Close frees the icons and the bag panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class MysteryStoreGUI : IGUI
{
    UIPackageItem packageItem;
    UIPropsInfoItem propsInfoItem;
    DragDropController dragDropController;
    RectTransform outRect;
    Vector2 clickPos;
    UIMultiScroller multiScroller;
    Transform steryMoudle;
    /// <summary>
    /// Static, so the generated and sorted list survives between openings of this screen. It is
    /// rebuilt only when it is null or the chapter id differs from last_chapterRefid, so wares
    /// bought and removed from it stay removed for later openings of the same chapter.
    /// </summary>
    public static List<Wares> wareList;
    private static long last_chapterRefid = 0;
    /// <summary>
    /// Wrappers for the slots the scroller currently has in use, in no fixed order; each one's
    /// Index points into wareList.
    /// </summary>
    private List<UINpcStorePropItem> wareItemList;
   
    private long chapterRefid;

    Image img_right_flag;
    Image img_left_flag;

    public MysteryStoreGUI(long refid)
    {
        chapterRefid = refid;
    }
    public override void Init()
    {
        iUiId = GUIDef.GUI_MysteryStoreGUI;
        isFullScreen = true;
        steryMoudle = trans.FindChild("SteryMoudle");
        multiScroller = GameTools.GetComponent<UIMultiScroller>(steryMoudle, "StorePropList");
        multiScroller.onAddItem = AddItem;
        multiScroller.onUnUseItem = UnuseItem;
        multiScroller.onDelItem = DelItem;
        propsInfoItem = new UIPropsInfoItem(this, trans.FindChild("PropsInfoItem"));
        packageItem = new UIPackageItem(this, trans.FindChild("PackageItem"), propsInfoItem, true);
        packageItem.InitAttr(false, true);
        packageItem.onSelectedItem = OnPackageItemSelected;
        dragDropController = trans.GetComponent<DragDropController>();
        dragDropController.onBeginDrag = OnBeginDrag;
        dragDropController.onDrop = OnDrop;
        multiScroller.dragDropController = dragDropController;
        outRect = GameTools.GetComponent<RectTransform>(trans, "outRect");

        img_left_flag = GameTools.GetComponent<Image>(steryMoudle, "Img_zuojiantou");
        img_right_flag = GameTools.GetComponent<Image>(steryMoudle, "Img_youjiantou");


        Control.mySceneManager.mainCameraScript.FixedUIView(1f,0.8f,6f);
        // Opening chapter 7 twice in a row reuses the list from the first time; opening chapter 8
        // in between regenerates it.
        if (wareList == null ||last_chapterRefid!=chapterRefid)
        {
            wareList = NpcWaresManager.GeneralWaresList(chapterRefid,false);
            wareList.Sort();
            last_chapterRefid = chapterRefid;
        }
        // Icons are loaded on every Init, even when the list is reused, because Close frees them
        // each time.
        LoadIcon();

        wareItemList = new List<UINpcStorePropItem>();
        if (wareList != null)
        {
            // One scroller entry per ware; the scroller decides which ones get a visible slot and
            // calls AddItem for those.
            for (int a = 0; a < wareList.Count; a++)
                multiScroller.AddItem(a);
        }
        multiScroller.OnValueChange(Vector2.zero);
        dragDropController.ModifyArea();

        // With no more wares than the scroller shows at once there is nothing to scroll to, so
        // both arrow images are hidden.
        if (wareList.Count <= multiScroller.viewCount)
        {
            img_left_flag.enabled = false;
            img_right_flag.enabled = false;
        }
   }
    public override void Open()
    {
        Control.audioManager.PlaySound("ui/yx_jiemian", 0, 0);
    }
    /// <summary>
    /// Called when the scroller recycles a slot; only the first wrapper with that index is dropped
    /// from the list, and it is not freed here.
    /// </summary>
    void UnuseItem(int index)
    {
        for (int a = 0; a < wareItemList.Count; a++)
        {
            if (wareItemList[a].Index == index)
            {
                wareItemList.RemoveAt(a);
                break;
            }
        }
    }
    /// <summary>
    /// Keeps wrapper indices matching wareList after a removal. Deleting ware 2 leaves the wrapper
    /// for index 2 to be freed, while wrappers at 3 and 4 become 2 and 3; wrappers below 2 are
    /// untouched.
    /// </summary>
    void DelItem(UIMultiScrollItem item)
    {
        wareList.RemoveAt(item.Index);
        int deleteIndex = -1;
        for (int a = 0; a < wareItemList.Count; a++)
        {
            if (wareItemList[a].Index == item.Index)
            {
                deleteIndex = a;
            }
            else if (wareItemList[a].Index > item.Index)
            {
                wareItemList[a].Index--;
            }
        }
        // Assumes the deleted slot has a wrapper; otherwise deleteIndex stays -1.
        wareItemList[deleteIndex].Free();
        wareItemList.RemoveAt(deleteIndex);
    }
    void AddItem(UIMultiScrollItem item)
    {
        // The click handler reads wareList[item.Index] at click time, not when the slot is filled,
        // so it follows any later index change on the scroll item.
        UINpcStorePropItem pitem = new UINpcStorePropItem(this, item.trans);
        pitem.Active();
        pitem.Index = item.Index;
        pitem.prop = wareList[item.Index].prop;

        // The quality enum value is used directly as an index into the quality icon array.
        pitem.SetQualityIcon(CommonTexture.QualityIcon[(int)wareList[item.Index].prop.Quality]);
        pitem.SetIcon(wareList[item.Index].prop.icon);
        pitem.SetNumber(wareList[item.Index].MaxCount.ToString());
        pitem.SetSellFlag((int)wareList[item.Index].comsumeType);
        pitem.SetPrice(wareList[item.Index].Price);
        // Selecting a store ware clears the bag selection, so only one side shows as selected.
        pitem.AddOnClickListen(() =>
        {
            SelectedItem(pitem,wareList[item.Index], true);
            packageItem.UnSelectedItem();
        });
        wareItemList.Add(pitem);
    }
    void OnPackageItemSelected(Props props)
    {
        // A bag selection arrives here with a null item, which only deselects the current store
        // item. No sound plays, because that branch needs a non-null item.
        SelectedItem(null,null, true);
    }
    UINpcStorePropItem selectedItem;
    /// <summary>
    /// Deselects the previous item first, then fills the info panel from the ware's prop, currency
    /// icon and price. wares must be non-null whenever item is.
    /// </summary>
    void SelectedItem(UINpcStorePropItem item,Wares wares, bool click = true)
    {
        if (selectedItem != null)
        {
            selectedItem.SetSelected(false,false);
        }
        selectedItem = item;
        if (item != null)
        {
            propsInfoItem.ModifyProps(wares.prop,CommonTexture.EconomicIcon[(int)wares.comsumeType],wares.Price);
            selectedItem.SetSelected(true, false);
            if (click) Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
        }
    }
    void LoadIcon()
    {
        if (wareList != null)
        {
            for (int a = 0; a < wareList.Count; a++)
            {
                wareList[a].prop.icon = Resource.GetIcon(wareList[a].prop.strIcon, 60, 60, false, false);
            }
        }
    }
    public override void Close()
    {
        if (wareList != null)
        {
            for (int a = 0; a < wareList.Count; a++)
            {
                Resource.FreeIcon(wareList[a].prop.strIcon);
            }
        }
        packageItem.Free();
        Control.audioManager.PlaySound("ui/yx_jiemian", 0, 0);
    }

    int iCurrDragDir = -1;
    bool OnBeginDrag(ref GameObject m_DraggingIcon,int index, int pos, Transform clickTrans)
    {
        // Reset first, so a drag that does not start on the list leaves OnDrop with nothing to do.
        iCurrDragDir = -1;
        // An index beyond the wrappers held rejects the drag by returning false.
        if (wareItemList.Count <= index)
        {
            return false;
        }
        if (pos == DragDropController.DRAG_AREA)
        {
            // The ware index is taken from the clicked transform's name, from the part after the
            // first underscore, so "x_4" gives 4. It overwrites the index passed in.
            string[] strs = clickTrans.name.Split('_');
            index = int.Parse(strs[1]);

            iDragIndex = index;
            iCurrDragDir = DragDropController.OTHER_TO_PACKAGE;
            // The drag icon is a fresh RawImage under the canvas. It is placed last among its
            // siblings so it draws on top, and it ignores raycasts so the drop target under the
            // pointer can still be hit.
            m_DraggingIcon = new GameObject("icon");
            m_DraggingIcon.transform.SetParent(Canvas.transform, false);
            m_DraggingIcon.transform.SetAsLastSibling();

            RawImage image = m_DraggingIcon.AddComponent<RawImage>();
            image.raycastTarget = false;
            image.texture = wareList[index].prop.icon;
            image.SetNativeSize();
            dragWares = wareList[index];
        }
        return true;
    }
    Wares dragWares;
    int iDragIndex;
    void OnDrop(int index,int pos)
    {
        // Only drags started from the list by OnBeginDrag set a direction; anything else is
        // ignored.
        if (iCurrDragDir < 0)
        {
            return;
        }

        if (iCurrDragDir == DragDropController.OTHER_TO_PACKAGE)
        {
            // Dropping back on the store list cancels the purchase.
            if (pos == DragDropController.DRAG_AREA)
            {
                return;
            }
            if (PropsManager.IsFull)
            {
                Control.guiManager.OpenGUI(new TipsInfoGUI(2.0f, S._("背包已满!")));
                dragWares = null;
                return;
            }
            if (false == PropsManager.CheckHadEnoughProps((int)dragWares.comsumeType, dragWares.Price))
            {
                return;
            }

            // When HandleBuy(1) returns true, the ware's entry is deleted from the scroller whose
            // delete callback set in Init is DelItem, and the drag area is recomputed for the
            // shorter list. Otherwise the slot's count is refreshed from MaxCount.
            if (dragWares.HandleBuy(1))
            {
                Debuger.LogError("DEL " + iDragIndex);
                multiScroller.DelItem(iDragIndex);
                if (dragDropController != null)
                {
                    dragDropController.ModifyArea();
                }
                if (wareList.Count <= multiScroller.viewCount)
                {
                    img_left_flag.enabled = false;
                    img_right_flag.enabled = false;
                }
            }
            else
            {
                for (int a = 0; a < wareItemList.Count; a++)
                {
                    if (wareItemList[a].Index == iDragIndex)
                    {
                        wareItemList[a].SetNumber(dragWares.MaxCount.ToString());
                        break;
                    }
                }
            }
        }
    }
	public override void GUIEvent (int eventType)
	{
        
        Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
        switch(eventType)
        {
            case GData.EVENT_CLOSE_GUI:
                Control.guiManager.CloseGUI(iUiId);
                break;
            case MainGUI.EVENT_OPEN_StoreGUI://商店
                Control.guiManager.OpenGUI(new StoreGUI(null));
                break;
        }
	}
	public override void Action ()
	{
        if (!isFocus) return;
        if (Control.inputManager.GetMouseButtonDown(0))
        {
            clickPos = Control.inputManager.MousePosition;

            // A press inside outRect closes the store, and the tap is flagged as a GUI touch
            // first. Nothing happens while the screen lacks focus.
            if (RectTransformUtility.RectangleContainsScreenPoint(outRect,clickPos))
            {
                MySceneManager.isTouchGUIButton = true;
                GUIEvent(GData.EVENT_CLOSE_GUI);
            }
        }
	}
}
