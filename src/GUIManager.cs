using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens, runs and closes the screens. Each screen gets the layout named after its class, is put
/// under the "UIManager" object and takes the focus from the screen below it; the main screen is
/// the bottom of the stack and is not kept in it.
/// </summary>
public class GUIManager : MonoBehaviour
{
    /// <summary>
    /// Draw level of what is shown over the game; MAX lies above every screen.
    /// </summary>
    public enum GUILevel
    {
        MAX,
    }

    /// <summary>
    /// Open screens, bottom first; the last one has the focus.
    /// </summary>
    List<IGUI> openList = new List<IGUI>();

    /// <summary>
    /// The screen whose Action is running, so a screen that closes itself by id closes itself and
    /// not another copy of it.
    /// </summary>
    IGUI current;

    void Awake()
    {
        // Kept across scene loads together with the main, loading and login screens under it.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Init runs before Open, because Open uses what Init built. The screen below loses the focus
    /// only after the new one is built, and a full-screen screen hides the main screen's panels.
    /// </summary>
    public void OpenGUI(IGUI gui)
    {
        GameObject view = Resource.LoadLayout(gui.GetType().Name);
        view.transform.SetParent(transform, false);
        gui.GameObject = view;
        gui.Init();
        gui.Open();
        gui.isOpen = true;

        IGUI below = TopGUI();
        if (below != null)
        {
            below.SetFoucs(false);
        }
        else if (Control.mainGUI != null)
        {
            Control.mainGUI.SetFoucs(false);
        }
        openList.Add(gui);
        gui.SetFoucs(true);
        if (gui.isFullScreen && Control.mainGUI != null)
        {
            Control.mainGUI.Hide(true);
        }
        Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.EOpenGUI, gui.iUiId.ToString());
    }

    /// <summary>
    /// Closes the first opened screen with this id: a dialog whose handler opened another dialog
    /// (not enough diamonds: go to the store?) closes itself, not the new one. An id that is not
    /// open is ignored, so a dialog closed by its handler may close itself again. The screen's
    /// objects are dropped at once and destroyed at the end of the frame, as the code after the
    /// call may still use its fields.
    /// </summary>
    public void CloseGUI(int uiId)
    {
        IGUI gui = (current != null && current.iUiId == uiId && openList.Contains(current)) ? current : openList.Find(g => g.iUiId == uiId);
        if (gui == null)
        {
            return;
        }
        openList.Remove(gui);
        gui.Close();
        gui.isOpen = false;
        gui.isFocus = false;
        gui.GameObject.SetActive(false);
        Destroy(gui.GameObject);

        IGUI top = TopGUI();
        if (top != null)
        {
            top.SetFoucs(true);
        }
        else if (Control.mainGUI != null)
        {
            Control.mainGUI.SetFoucs(Control.mainGUI.isOpen);
        }
        if (gui.isFullScreen && !IsHaveFullScreenOpenGUI() && Control.mainGUI != null)
        {
            Control.mainGUI.Hide(false);
        }
        Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.ECloseGUI, uiId.ToString());
    }

    public IGUI FindGUI(int uiId)
    {
        for (int i = openList.Count - 1; i >= 0; i--)
        {
            if (openList[i].iUiId == uiId)
            {
                return openList[i];
            }
        }
        return null;
    }

    public bool IsHaveOpenGUI()
    {
        return openList.Count > 0;
    }

    public bool IsHaveFullScreenOpenGUI()
    {
        for (int i = 0; i < openList.Count; i++)
        {
            if (openList[i].isFullScreen)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Closes every open screen, the top one first; the main screen stays.
    /// </summary>
    public void CloseAllGUI()
    {
        while (openList.Count > 0)
        {
            CloseGUI(openList[openList.Count - 1].iUiId);
        }
    }

    IGUI TopGUI()
    {
        return openList.Count > 0 ? openList[openList.Count - 1] : null;
    }

    /// <summary>
    /// Every open screen acts each frame, focused or not; each checks its own focus. The main
    /// screen and the item notices act first, as nothing else drives them.
    /// </summary>
    void Update()
    {
        if (Control.mainGUI != null)
        {
            Control.mainGUI.Action();
        }
        if (Control.propTipsGUI != null)
        {
            Control.propTipsGUI.Action();
        }
        IGUI[] list = openList.ToArray();
        for (int i = 0; i < list.Length; i++)
        {
            if (!openList.Contains(list[i]))
            {
                continue;
            }
            current = list[i];
            list[i].Action();
        }
        current = null;
    }
}
