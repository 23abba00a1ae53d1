using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrolling list that keeps only viewCount cells: the owner adds indexes, and the cells in view
/// are made from item, named Scroll_NN and filled by onAddItem. A cell scrolled out is given back
/// through onUnUseItem and reused for the index coming in.
/// </summary>
public class UIMultiScroller : MonoBehaviour
{
    public delegate void OnScrollItem(UIMultiScrollItem item);

    public delegate void OnUnUseItem(int index);

    public OnScrollItem onAddItem;
    public OnScrollItem onDelItem;
    public OnUnUseItem onUnUseItem;

    /// <summary>
    /// The cell that is copied for each index in view.
    /// </summary>
    public GameObject item;
    /// <summary>
    /// Cells shown at once.
    /// </summary>
    public int viewCount;
    /// <summary>
    /// Size of one cell; the cells follow each other along x when horizontal, down along y when
    /// not.
    /// </summary>
    public Vector2 cellSize;
    public bool horizontal;
    /// <summary>
    /// Its areas are worked out again whenever the cells in view change.
    /// </summary>
    public DragDropController dragDropController;

    int count;
    int firstIndex;
    List<UIMultiScrollItem> viewItems = new List<UIMultiScrollItem>();
    List<UIMultiScrollItem> unUseItems = new List<UIMultiScrollItem>();

    public Vector3 GetPosition(int index)
    {
        if (horizontal)
        {
            return new Vector3((index - firstIndex) * cellSize.x, 0, 0);
        }
        return new Vector3(0, -(index - firstIndex) * cellSize.y, 0);
    }

    /// <summary>
    /// Adds an index at the end of the list; it gets a cell at once if it falls in view.
    /// </summary>
    public void AddItem(int index)
    {
        count++;
        if (index >= firstIndex && index < firstIndex + viewCount)
        {
            ShowItem(index);
            ModifyArea();
        }
    }

    /// <summary>
    /// Removes an index: its cell is reported through onDelItem and reused, the later cells move
    /// up one place, and the index that now comes into view is filled.
    /// </summary>
    public void DelItem(int index)
    {
        UIMultiScrollItem delItem = FindItem(index);
        count--;
        if (delItem != null)
        {
            if (onDelItem != null)
            {
                onDelItem(delItem);
            }
            HideItem(delItem);
        }
        for (int i = 0; i < viewItems.Count; i++)
        {
            if (viewItems[i].Index > index)
            {
                viewItems[i].Index = viewItems[i].Index - 1;
            }
        }
        if (firstIndex > 0 && firstIndex + viewCount > count)
        {
            firstIndex--;
        }
        Refresh();
    }

    /// <summary>
    /// Scroll callback: pos is the normalized position along the list (0 at the start, as x for a
    /// horizontal list and as 1 - y for a vertical one).
    /// </summary>
    public void OnValueChange(Vector2 pos)
    {
        int maxFirst = Mathf.Max(0, count - viewCount);
        float value = horizontal ? pos.x : 1 - pos.y;
        firstIndex = Mathf.Clamp(Mathf.RoundToInt(value * maxFirst), 0, maxFirst);
        Refresh();
    }

    /// <summary>
    /// Gives back the cells that left the view, places the ones still in it and fills the gaps.
    /// </summary>
    void Refresh()
    {
        for (int i = viewItems.Count - 1; i >= 0; i--)
        {
            UIMultiScrollItem scrollItem = viewItems[i];
            if (scrollItem.Index < firstIndex || scrollItem.Index >= firstIndex + viewCount || scrollItem.Index >= count)
            {
                if (onUnUseItem != null)
                {
                    onUnUseItem(scrollItem.Index);
                }
                HideItem(scrollItem);
            }
            else
            {
                // Placed again, as the first index in view may have moved.
                scrollItem.Index = scrollItem.Index;
            }
        }
        for (int index = firstIndex; index < firstIndex + viewCount && index < count; index++)
        {
            if (FindItem(index) == null)
            {
                ShowItem(index);
            }
        }
        ModifyArea();
    }

    void ShowItem(int index)
    {
        UIMultiScrollItem scrollItem;
        if (unUseItems.Count > 0)
        {
            scrollItem = unUseItems[unUseItems.Count - 1];
            unUseItems.RemoveAt(unUseItems.Count - 1);
            scrollItem.gameObject.SetActive(true);
        }
        else
        {
            GameObject go = GameObject.Instantiate(item);
            go.transform.SetParent(transform, false);
            scrollItem = new UIMultiScrollItem(go);
            scrollItem.Scroller = this;
        }
        scrollItem.Index = index;
        viewItems.Add(scrollItem);
        if (onAddItem != null)
        {
            onAddItem(scrollItem);
        }
    }

    void HideItem(UIMultiScrollItem scrollItem)
    {
        viewItems.Remove(scrollItem);
        scrollItem.gameObject.SetActive(false);
        unUseItems.Add(scrollItem);
    }

    UIMultiScrollItem FindItem(int index)
    {
        for (int i = 0; i < viewItems.Count; i++)
        {
            if (viewItems[i].Index == index)
            {
                return viewItems[i];
            }
        }
        return null;
    }

    void ModifyArea()
    {
        if (dragDropController != null)
        {
            dragDropController.ModifyArea();
        }
    }
}
