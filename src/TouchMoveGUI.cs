using UnityEngine;

/// <summary>
/// Guide that shows how to move: it covers the scene until the player touches the screen once,
/// and its closing finishes the guide step that opened it.
/// </summary>
public class TouchMoveGUI : IGUI
{
    public TouchMoveGUI()
    {
    }

    public override void Init()
    {
        iUiId = GUIDef.GUI_TouchMoveGUI;
    }

    public override void GUIEvent(int eventType)
    {
        switch (eventType)
        {
            case GData.EVENT_CLOSE_GUI:
                Control.guiManager.CloseGUI(iUiId);
                break;
        }
    }

    public override void Action()
    {
        if (!isFocus)
        {
            return;
        }
        if (Control.inputManager.GetMouseButtonUp(0))
        {
            GUIEvent(GData.EVENT_CLOSE_GUI);
        }
    }
}
