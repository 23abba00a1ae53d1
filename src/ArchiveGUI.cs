/*
 * Lists the chapters of one mode in a scroller and opens AdGUI for the chapter the player taps.
 * The scroller calls AddItem for each index, which builds one chapter entry per index and skips
 * indices already built. Closed chapters show a placeholder and take no clicks. CheckChapterAward
 * drives the completion-reward button for the mode, and Action closes the dialog when a press
 * lands outside the frame.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using ComponentEngine;

public class ArchiveGUI : IGUI
{
    private const int EVENT_ENTER_CHAPTER = 101;

    private Button btnPackageGUI;


    private UIMultiScroller scroller;
    private List<Chapter> chapterList;
	private Dictionary<int, UIChapterItem> chapterItemList;

    //进入的模式
    private int mode;

    /// <summary>
    /// Index of the last tapped entry, written by the item click just before EVENT_ENTER_CHAPTER is
    /// raised.
    /// </summary>
    private int iClickIndex;

    private RectTransform outRect;
    private Vector2 clickPos;

    private Button btn_awardClick;
    private Text txt_award;
    private Animation btn_animation;
    private Chapter awardChapter;

    public ArchiveGUI(int mode)
    {
        this.mode = mode;
    }
	
	public override void Init()
	{
        iUiId = GUIDef.GUI_ArchiveGUI;

		chapterItemList = new Dictionary<int, UIChapterItem>();
        scroller = GameTools.GetComponent<UIMultiScroller>(trans, "ChapterList");

        btn_awardClick = GameTools.GetComponent<Button>(trans, "Btn_tongguanjiangli");
        btn_animation = btn_awardClick.GetComponent<Animation>();
        txt_award = btn_awardClick.GetComponentInChildren<Text>();

        // The callback is set before items are added so that each AddItem call can build its
        // entry.
        scroller.onAddItem = AddItem;
        chapterList = ChapterManager.GetChapterList(mode);
        for (int k = 0; k < chapterList.Count; k++)
        {
            scroller.AddItem(k);
        }

        outRect = GameTools.GetComponent<RectTransform>(trans, "Img_dikuang");

        CheckChapterAward();
	}

    /// <summary>
    /// The listener is set only when the chapter is finished, and after a claim this runs again,
    /// so the button is hidden or disabled once the reward is taken.
    /// </summary>
    private void CheckChapterAward()
    {
        // Disabled first, so a button left over from an earlier check can be pressed only when the
        // chapter is finished.
        btn_awardClick.enabled = false;
        awardChapter = ChapterManager.GetCurrAwardChapter(mode);
        if (awardChapter == null || awardChapter.hadGetAward)
        {
            btn_awardClick.gameObject.SetActive(false);
            txt_award.enabled = false;
        }
        else
        {
            if(awardChapter.State == EChapterState.EFinish)
            {
                btn_animation.Play("store_scale");
                txt_award.enabled = false;
                btn_awardClick.enabled = true;
                // Clears earlier handlers so repeated checks do not stack several claim handlers
                // on one click.
                btn_awardClick.onClick.RemoveAllListeners();
                btn_awardClick.onClick.AddListener(() =>
                {
                    //添加关卡奖励
                    ChapterManager.GetCurrChapterAward(mode);

                    CheckChapterAward();
                });
            }
            else
            {
                btn_animation.Stop();
                txt_award.enabled = true;
                // The chapter is not yet reached: the localized prompt shows its award name and
                // the button stays disabled.
                txt_award.text = string.Format(S._("到达{0}开启"), awardChapter.strAwardName);
            }
        }
    }

	public override void Action ()
	{
		if(!isFocus)
		{
			return;
		}
		// Checked on press, not release. Any press outside outRect closes the dialog; a press
		// inside does nothing.
		if(Control.inputManager.GetMouseButtonDown(0))
		{
			clickPos = Control.inputManager.MousePosition;
			if(RectTransformUtility.RectangleContainsScreenPoint(outRect, clickPos))
			{}
			else
			{
                GUIEvent(GData.EVENT_CLOSE_GUI);
			}
		}
	}

	public override void GUIEvent(int eventType)
	{
		Control.audioManager.PlaySound("ui/yx_anniu");
	    switch (eventType)
	    {
	        case GData.EVENT_CLOSE_GUI:
	            {
	                Control.guiManager.CloseGUI(iUiId);
	            }
	            break;
            case EVENT_ENTER_CHAPTER:
                {
                    // Opens AdGUI for the tapped chapter; this dialog is not closed here.
                    Control.guiManager.OpenGUI(new AdGUI(chapterList[iClickIndex]));
                }
                break;
        }
	}

    private void AddItem(UIMultiScrollItem item)
    {
        // The scroller may hand over the same index again, and the first entry built for it is
        // kept.
        if (chapterItemList.ContainsKey(item.Index))
            return;

        Chapter currChapter = chapterList[item.Index];
        UIChapterItem uiItem = new UIChapterItem(this, item.trans);
        //未开放
        if (currChapter.State == EChapterState.EClose)
        {
            // Closed chapters are still stored, so AddItem will not rebuild them when the scroller
            // asks again.
            uiItem.SetTxt("????");
            uiItem.Enable = false;
            chapterItemList.Add(item.Index, uiItem);
        }
        else
        {
            uiItem.Enable = true;
            uiItem.SetTxt(chapterList[item.Index].strName);
            chapterItemList.Add(item.Index, uiItem);
            uiItem.AddOnClickListen(delegate()
            {
                iClickIndex = item.Index;
                GUIEvent(EVENT_ENTER_CHAPTER);
            });
        }
    }
}
