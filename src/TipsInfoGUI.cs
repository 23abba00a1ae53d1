using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Small black bar with a message. It closes itself after the given seconds; a negative time
/// keeps it until it is tapped. Several may be open at once.
/// </summary>
public class TipsInfoGUI : IGUI
{
    private float fShowTime;
    private float fStartTime;
    private string strMsg;

    private Button btn_tips;
    private Text txt_tips;

    public TipsInfoGUI(float seconds, string msg)
    {
        fShowTime = seconds;
        strMsg = msg;
    }

    public override void Init()
    {
        iUiId = GUIDef.GUI_TipsInfoGUI;
        btn_tips = GameTools.GetComponent<Button>(trans, "Btn_tishikuang");
        btn_tips.GetComponent<Image>().sprite = CommonTexture.TipsInfoBG;
        btn_tips.onClick.AddListener(() => GUIEvent(GData.EVENT_CLOSE_GUI));
        txt_tips = GameTools.GetComponent<Text>(btn_tips.transform, "Txt_tishi");
        txt_tips.text = strMsg;
        fStartTime = Time.time;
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

    /// <summary>
    /// Counts down even without focus, so a tip covered by a later one still goes away in time.
    /// </summary>
    public override void Action()
    {
        if (fShowTime >= 0 && Time.time - fStartTime >= fShowTime)
        {
            GUIEvent(GData.EVENT_CLOSE_GUI);
        }
    }
}
