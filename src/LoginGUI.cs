/*
 * Login screen: its button starts the game through Control.BeginGame. When constructed with
 * show_notice true, a notice panel replaces the button until the notice is closed, which then
 * reveals the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginGUI : IGUI
{
    /// <summary>
    /// The event id is derived from the screen id: 112 * 100 + 1 = 11201.
    /// </summary>
    const int ENTER_GAME = GUIDef.GUI_LoginGUI * 100 + 1;
    Button enterGameBtn;
    Transform notice;
    Button btn_close_notice;
    bool showNotice;

    public LoginGUI(bool show_notice = false)
    {
        showNotice = show_notice;
    }

    public override void GUIEvent(int eventType)
    {
        Control.audioManager.PlaySound("ui/yx_anniu");
        switch (eventType)
        {
            case ENTER_GAME:
                Control.BeginGame();
                break;
        }
    }

    public override void Close()
    {
        // The banner is removed only when Control.isHadRecord is set.
        if (Control.isHadRecord)
            GpDeviceInterface.GoogleRemoveBanner();
    }

    public override void Init()
    {
        iUiId = GUIDef.GUI_LoginGUI;
        // The first Button found among the children acts as the enter button.
        enterGameBtn = gameObject.GetComponentInChildren<Button>();
        if (enterGameBtn != null)
        {
            enterGameBtn.onClick.AddListener(() => { GUIEvent(ENTER_GAME); });
        }
        notice = GameTools.GetComponent<Transform>(trans, "Notice");
        btn_close_notice = GameTools.GetComponent<Button>(notice, "Btn_guanbi");
        btn_close_notice.onClick.AddListener(() =>
            {
                enterGameBtn.gameObject.SetActive(true);
                notice.gameObject.SetActive(false);
            });
        // When the notice is shown, the enter button is hidden; otherwise the notice is hidden.
        if (showNotice)
        {
            enterGameBtn.gameObject.SetActive(false);
        }
        else
        {
            notice.gameObject.SetActive(false);
        }
        Control.audioManager.PlayMusic(EMUSIC_TYPE.EMUSIC_LOGIN);
    }
}
