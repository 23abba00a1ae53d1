/*
 * Full-area map screen. Init binds the zoom toggle to SceneLayout.ScaleMap and hands SceneLayout
 * the frame and toggle rects to draw into. Action closes the screen when a click lands outside the
 * frame, and closing restores the main screen's minimap markers.
 */
using System;
using ComponentEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MapGUI : IGUI
{
    private static UnityAction<bool> dg;

    private Toggle tog_zoom;
    private RectTransform outRect;
    private Vector2 clickPos;


    private bool full_map;
    public MapGUI(bool full=true)
    {
        full_map = full;
    }

    public override void Init()
    {
        iUiId = GUIDef.GUI_MapGUI;
        outRect = GameTools.GetComponent<RectTransform>(trans, "Img_dikuang");
        tog_zoom = GameTools.GetComponent<Toggle>(trans, "Tog_fangda");
        tog_zoom.gameObject.SetActive(true);
        // Clearing first keeps repeated Init calls from stacking handlers.
        tog_zoom.onValueChanged.RemoveAllListeners();
        tog_zoom.onValueChanged.AddListener(ok =>
        {
            Control.audioManager.PlaySound("ui/yx_anniu");
            SceneLayout.ScaleMap(ok);
        });

        SceneLayout.InitDrawArea(canvas, GameTools.GetComponent<RectTransform>(trans, "Img_dikuang"), tog_zoom.GetComponent<RectTransform>(),false);
        // Turning the toggle on after the listener is attached fires ScaleMap(true) if it was off,
        // so full = false opens the map zoomed.
        if(!full_map)
            tog_zoom.isOn = true;        
    }

    public override void GUIEvent(int eventType)
    {
        Control.audioManager.PlaySound("ui/yx_anniu");
        switch (eventType)
        {
            case GData.EVENT_CLOSE_GUI:
                Control.guiManager.CloseGUI(iUiId);
                // show unit mark
                Control.mainGUI.InitMiniMapInfo(true);
                MySceneManager.currSceneLayout.RemoveUnTriggerChestMark();
                full_map = false;
                break;
        }
    }

    public override void Action()
    {
        if (isFocus)
        {
            // Only a press this frame counts, and only while focused, so clicks meant for another
            // screen don't close the map.
            if (Control.inputManager.GetMouseButtonDown(0))
            {
                clickPos = Control.inputManager.MousePosition;
                if (!RectTransformUtility.RectangleContainsScreenPoint(outRect, clickPos))
                {
                    GUIEvent(GData.EVENT_CLOSE_GUI);
                }
            }
        }
    }
}
