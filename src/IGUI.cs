/*
 * Base for screens. Setting GameObject caches the root's transform, RectTransform,
 * GraphicRaycaster and Canvas, which subclasses and SetFoucs then use. So the setter must run
 * before SetFoucs or any member that reads these fields.
 */
using UnityEngine;
using UnityEngine.UI;


public abstract class IGUI
{
    [HideInInspector]
    public bool isFullScreen;
    [HideInInspector]
    public int iGuid;
    [HideInInspector]
    public int iUiId;
    [HideInInspector]
    public bool isFocus;
    [HideInInspector]
    public bool isOpen;
    protected GameObject gameObject;
    protected Transform trans;
    protected RectTransform rectTrans;
    private GraphicRaycaster raycaster;
    protected Canvas canvas;
    public abstract void Init();
    public virtual void Action() { }

    public Canvas Canvas
    {
        get { return canvas; }
    }

    public RectTransform RectTrans
    {
        get { return rectTrans; }
    }

    public GameObject GameObject
    {
        get { return gameObject; }
        // value must be non-null, since its transform and components are read at once.
        set
        {
            gameObject = value;
            trans = gameObject.transform;
            rectTrans = gameObject.GetComponent<RectTransform>();
            raycaster = gameObject.GetComponent<GraphicRaycaster>();
            canvas = gameObject.GetComponent<Canvas>();
        }
    }

    public virtual void Open()
    {
        isOpen = true;
    }

    public virtual void Close() { }

    public abstract void GUIEvent(int eventType);

    /// <summary>
    /// Focus turns pointer raycasts on or off and puts the canvas at sort order 1 above unfocused
    /// screens at 0; the screen whose id is GUIDef.GUI_MainGUI keeps its own order.
    /// </summary>
    public virtual void SetFoucs(bool ok)
    {
        isFocus = ok;
        raycaster.enabled = ok;
        raycaster.ignoreReversedGraphics = ok;
        if (iUiId == GUIDef.GUI_MainGUI)
            return;
        canvas.sortingOrder = ok ? 1 : 0;
    }
}
