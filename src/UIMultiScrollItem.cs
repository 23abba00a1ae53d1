/*
 * Wraps a scroll row's GameObject; setting Index moves the row to the scroller's position for that
 * index and renames it, so Scroller must be set before Index.
 */
using System;
using UnityEngine;

public class UIMultiScrollItem
{
    private int _index;
    public Transform trans;
    public GameObject gameObject;
    private UIMultiScroller _scroller;

    public UIBaseItem uiBaseItem;

    public UIMultiScrollItem(GameObject gb)
    {
        this.gameObject = gb;
        this.trans = this.gameObject.transform;
    }

    public UIMultiScroller Scroller
    {
        set { this._scroller = value; }
    }

    public int Index
    {
        get { return this._index; }
        set
        {
            this._index = value;
            this.trans.localPosition = this._scroller.GetPosition(this._index);
            // Indexes below 10 get a leading zero: 7 gives Scroll_07, 12 gives Scroll_12.
            this.gameObject.name = "Scroll_" + (this._index < 10 ? "0" + this._index : this._index.ToString());
        }
    }
}
