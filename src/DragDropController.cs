/*
 * Drag-and-drop for UI slots laid out as children of two containers. ModifyArea snapshots the
 * active child RectTransforms of DragArea and DropArea into lists, and OnBeginDrag and OnDrop
 * hit-test the pointer against those lists. OnBeginDrag asks the onBeginDrag delegate to supply an
 * icon through its ref parameter, and only when it returns true is the icon's rect cached and
 * moved under the pointer, then moved again in OnDrag. OnDrop reports where the drag ended through
 * onDrop as an index and an area code, and OnEndDrag destroys the icon. The slot lists are filled
 * nowhere but ModifyArea, so it must be called whenever the slots change.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class DragDropController : MonoBehaviour, IDropHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Implementations fill dragginIcon with a new icon object and return true to start a drag;
    /// index is the slot's position among active children, pos is DRAG_AREA or DROP_AREA, and
    /// slotTrans is the slot that was hit.
    /// </summary>
    public delegate bool OnBeginDragDelegate(ref GameObject dragginIcon, int index, int pos, Transform slotTrans);

    /// <summary>
    /// index is the slot's list index for the per-slot codes, 1 for the whole-panel codes and -1
    /// for DROP_OTHER; pos is one of DRAG_AREA, DROP_AREA, ALL_DRAG_AREA, ALL_DROP_AREA or
    /// DROP_OTHER.
    /// </summary>
    public delegate void OnDropDelegate(int index, int pos);

    /// <summary>
    /// The direction of a drag that a screen keeps: into the bag from another panel, or out of the bag.
    /// </summary>
    public const int OTHER_TO_PACKAGE = 0;
    public const int PACKAGE_TO_OTHER = 1;

    /// <summary>
    /// OnDrop, OnDrag and OnEndDrag act only while this is non-null.
    /// </summary>
    private GameObject m_DraggingIcon;
    private RectTransform m_DraggingRect;
    /// <summary>
    /// Rectangle the pointer is projected onto; OnBeginDrag sets it to this controller's transform,
    /// and SetDraggedPosition replaces it with whatever RectTransform the pointer is over.
    /// </summary>
    private RectTransform m_DraggingPlane;
    public Transform DragArea, DropArea;
    public RectTransform DragAreaRectTrans;
    public RectTransform DropAreaRectTrans;
    /// <summary>
    /// The list index is what the delegates receive, so inactive children shift later slots down;
    /// with children A, B (inactive) and C, C gets index 1.
    /// </summary>
    private List<RectTransform> DragAreaList = new List<RectTransform>();
    private List<RectTransform> DropAreaList = new List<RectTransform>();

    /// <summary>
    /// Area codes passed as pos to the delegates.
    /// </summary>
    public static int DRAG_AREA = 0;
    public static int DROP_AREA = 1;
    public static int ALL_DRAG_AREA = 10;
    public static int ALL_DROP_AREA = 11;
    public static int DROP_OTHER = -1;

    /// <summary>
    /// When true, drags may also start from DropArea slots.
    /// </summary>
    public bool bothWay = false;
    public OnBeginDragDelegate onBeginDrag;
    public OnDropDelegate onDrop;

    public void ModifyArea()
    {
        // Clearing first lets repeated calls rebuild the lists rather than append duplicates.
        DragAreaList.Clear();
        DropAreaList.Clear();
        if (DragArea != null)
        {
            for (int i = 0; i < DragArea.childCount; i++)
            {
                if (!DragArea.GetChild(i).gameObject.activeSelf)
                    continue;
                DragAreaList.Add(DragArea.GetChild(i).GetComponent<RectTransform>());
            }
        }
        if (DropArea != null)
        {
            for (int i = 0; i < DropArea.childCount; i++)
            {
                if (!DropArea.GetChild(i).gameObject.activeSelf)
                    continue;
                DropAreaList.Add(DropArea.GetChild(i).GetComponent<RectTransform>());
            }
        }
    }

    Rect draggingScreenRect;
    Rect overlapsScreenRect;

    /// <summary>
    /// Checks in priority order: single drag slots, single drop slots, then the whole
    /// DragAreaRectTrans and DropAreaRectTrans panels. The first match fires onDrop and returns; if
    /// nothing matches, onDrop gets (-1, DROP_OTHER).
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        if (m_DraggingIcon == null)
            return;


        // Slot checks use the pointer position, so a drop counts where the pointer is even if the
        // icon straddles several slots.
        for (int i = 0; i < DragAreaList.Count; i++)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(DragAreaList[i], eventData.position))
            {
                Debuger.Log("Drop in DrapArea");
                if (onDrop != null)
                    onDrop(i, DRAG_AREA);
                return;
            }
        }

        for (int i = 0; i < DropAreaList.Count; i++)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(DropAreaList[i], eventData.position))
            {
                Debuger.Log("Drop in DropArea");
                if (onDrop != null)
                    onDrop(i, DROP_AREA);
                return;
            }
        }

        // Panel checks compare the icon's screen rectangle with the panel's instead, so an icon
        // partly over a panel counts as dropped on it even with the pointer outside.
        draggingScreenRect = Utils.GetScreenRect(null, m_DraggingRect, Camera.main);
        // A null panel reference skips that check.
        if (DragAreaRectTrans != null)
        {
            overlapsScreenRect = Utils.GetScreenRect(null, DragAreaRectTrans, Camera.main);
            if (overlapsScreenRect.Overlaps(draggingScreenRect))
            {
                Debuger.Log("Drop in DragAreaRectTrans");
                if (onDrop != null)
                    onDrop(1, ALL_DRAG_AREA);
                return;
            }
        }
        if (DropAreaRectTrans != null)
        {
            overlapsScreenRect = Utils.GetScreenRect(null, DropAreaRectTrans, Camera.main);
            if (overlapsScreenRect.Overlaps(draggingScreenRect))
            {
                Debuger.Log("Drop in DropAreaRectTrans");
                if (onDrop != null)
                    onDrop(1, ALL_DROP_AREA);
                return;
            }
        }
        if (onDrop != null)
            onDrop(-1, DROP_OTHER);
        Debuger.Log("not in DropArea");
    }

    /// <summary>
    /// Finds the DragArea slot under the pointer (and, with bothWay, a DropArea slot) and lets
    /// onBeginDrag decide; the first slot hit ends the search whether or not a drag starts.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        for (int i = 0; i < DragAreaList.Count; i++)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(DragAreaList[i], eventData.position))
            {
                Debuger.Log("Begin in DragArea");
                // The null check keeps onBeginDrag from being called when no handler is set; on
                // true, the icon's RectTransform is cached and the icon is placed under the
                // pointer at once.
                if (onBeginDrag != null && onBeginDrag(ref m_DraggingIcon, i, DRAG_AREA, DragAreaList[i]))
                {
                    Debuger.Log("Begin in DragArea Exist Props");
                    m_DraggingRect = m_DraggingIcon.transform as RectTransform;
                    // Each drag starts with this controller as the projection plane;
                    // SetDraggedPosition may replace it.
                    m_DraggingPlane = transform as RectTransform;
                    SetDraggedPosition(eventData);
                }
                return;
            }
        }
        if (bothWay)
        {
            for (int i = 0; i < DropAreaList.Count; i++)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(DropAreaList[i], eventData.position))
                {
                    Debuger.Log("Begin in DropArea");
                    if (onBeginDrag != null && onBeginDrag(ref m_DraggingIcon, i, DROP_AREA, DropAreaList[i]))
                    {
                        Debuger.Log("Begin in DropArea Exist Props");
                        m_DraggingRect = m_DraggingIcon.transform as RectTransform;
                        m_DraggingPlane = transform as RectTransform;
                        SetDraggedPosition(eventData);
                    }
                    return;
                }
            }
        }
        Debuger.Log("not in DragArea");
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (m_DraggingIcon != null)
            SetDraggedPosition(eventData);
    }

    /// <summary>
    /// Unity sends OnDrop before OnEndDrag, so the icon still exists when OnDrop measures its
    /// rectangle.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (m_DraggingIcon != null)
            Destroy(m_DraggingIcon);
    }

    /// <summary>
    /// Projects the screen position onto m_DraggingPlane; if the pointer ray misses that plane, the
    /// icon stays where it was.
    /// </summary>
    void SetDraggedPosition(PointerEventData data)
    {
        // Uses the RectTransform under the pointer as the plane, so the icon takes on that
        // element's depth and tilt.
        if (data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
            m_DraggingPlane = data.pointerEnter.transform as RectTransform;

        var rt = m_DraggingIcon.GetComponent<RectTransform>();
        Vector3 globalMousePos;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
        {
            rt.position = globalMousePos;
            rt.rotation = m_DraggingPlane.rotation;
        }
    }
}
