using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Story shown to a new player before the first entry: the pages under Story_List are shown one
/// by one; after the last one the game is entered as Control.BeginGame does for a saved player.
/// </summary>
public class StoryGUI : IGUI
{
    private Transform storyList;
    private Button btn_next;
    private int iCurrPage;

    public StoryGUI()
    {
    }

    public override void Init()
    {
        iUiId = GUIDef.GUI_StoryGUI;
        isFullScreen = true;
        storyList = trans.FindChild("Story_List");
        btn_next = GameTools.GetComponent<Button>(trans, "Btn_jixu");
        btn_next.onClick.AddListener(() => GUIEvent(0));
        iCurrPage = 0;
        ShowPage();
    }

    void ShowPage()
    {
        for (int i = 0; i < storyList.childCount; i++)
        {
            storyList.GetChild(i).gameObject.SetActive(i == iCurrPage);
        }
    }

    public override void GUIEvent(int eventType)
    {
        Control.audioManager.PlaySound("ui/yx_anniu");
        switch (eventType)
        {
            case 0:
                iCurrPage++;
                if (iCurrPage < storyList.childCount)
                {
                    ShowPage();
                    break;
                }
                Control.guiManager.CloseGUI(iUiId);
                Control.isHadBeginGame = true;
                Control.mySceneManager.FinishSceneLoad();
                Control.CheckLoadingGUI();
                break;
        }
    }
}
