using UnityEngine;

/// <summary>
/// Base of every part of a screen: it keeps the part's root, its GameObject and the screen that
/// holds it (null for parts that never talk to their screen).
/// </summary>
public class UIBaseItem
{
    protected Transform trans;
    protected GameObject gameObject;
    protected IGUI uiLayout;

    public UIBaseItem(IGUI gui, Transform trans)
    {
        uiLayout = gui;
        this.trans = trans;
        gameObject = trans.gameObject;
    }

    /// <summary>
    /// Shows or hides the part's root; showing it also calls Active, so a part can build its
    /// contents the first time it is shown.
    /// </summary>
    public virtual bool Enable
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            gameObject.SetActive(value);
            if (value)
            {
                Active();
            }
        }
    }

    /// <summary>
    /// Position of the part in its list, set by the screen that fills the list.
    /// </summary>
    public int Index { get; set; }

    public RectTransform RectTrans
    {
        get { return trans as RectTransform; }
    }

    public virtual void Active() { }

    public virtual void Action() { }

    /// <summary>
    /// Releases what the part loaded; the root itself belongs to the screen's layout.
    /// </summary>
    public virtual void Free() { }
}
