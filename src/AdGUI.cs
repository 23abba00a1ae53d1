/*
 * Displays a prop award taken from a chapter before that chapter starts, and keeps a record in
 * static fields saved to PlayerPrefs: which prop template was granted, how many, and how many uses
 * of it have been seen since. LoadRecord restores those fields and subscribes to prop-use events.
 * SetAwardInfo takes the award from the chapter and displays it, GetAward adds it to the props,
 * and CheckAdAward later settles the remaining count and clears the record. Closing through the
 * confirm button starts the chapter, while the other button only raises a static flag.
 */
using UnityEngine;
using UnityEngine.UI;

using ComponentEngine;

public class AdGUI : IGUI
{
	private Button btn_queren;
    private Button btn_ad;

    /// <summary>
    /// Template, granted count and seen uses. CheckAdAward resets the template to -1 and both
    /// counts to zero.
    /// </summary>
    public static int iTemplateId;
    public static int iAwardCount;
    public static int iUseCount;

	private string strIcon;

	private Chapter currChapter;
	private UIPackagePropItem propItem;
    private Image img_box;

    public static bool toShowInsterInterstital;
    public static bool toGetAward;

    public AdGUI(Chapter chapter)
    {
        currChapter = chapter;
    }
    
    public static void SaveRecord()
    {
        PlayerPrefs.SetInt(RecordId.PLAYAD_AWARD_TEMPLATE, iTemplateId);
        PlayerPrefs.SetInt(RecordId.PLAYAD_AWARD_COUNT, iAwardCount);
        PlayerPrefs.SetInt(RecordId.PLAYAD_AWARD_USE_COUNT, iUseCount);
    }

    /// <summary>
    /// Each call adds the handlers again, so calling this twice makes every prop use count twice.
    /// </summary>
    public static void LoadRecord()
    {
        iTemplateId = PlayerPrefs.GetInt(RecordId.PLAYAD_AWARD_TEMPLATE, 0);
        iAwardCount = PlayerPrefs.GetInt(RecordId.PLAYAD_AWARD_COUNT, 0);
        iUseCount = PlayerPrefs.GetInt(RecordId.PLAYAD_AWARD_USE_COUNT, 0);

        PropsManager.onUseProps += OnUseProp;
        PropsManager.onDSProps += OnDsProps;
    }

    public static void CheckAdAward(bool save)
    {
        if(save)
        {
            // Uses not yet seen. An award of 3 with two matching use events gives 1, which is
            // passed on; 0 or less passes nothing.
            int iCurr = iAwardCount - iUseCount;
            if (iCurr > 0)
            {
                PropsManager.HandleUsePropsByTemplateId(iTemplateId, iCurr);
            }
        }
        else
        {
            PropsManager.HandleUsePropsByTemplateId(iTemplateId, iAwardCount);
        }

        iTemplateId = -1;
        iAwardCount = 0;
        iUseCount = 0;
    }

    private static void OnDsProps(Props prop)
    {
        OnUseProp(prop.iTempleteId, prop.iCurrStack);
    }

    private static void OnUseProp(int templateId, int count)
    {
        // Counts one per event whatever the count argument is, and only for the remembered
        // template.
        if(iTemplateId == templateId)
        {
            iUseCount++;
        }
    }

    public override void Init()
    {
        iUiId = GUIDef.GUI_AdGUI;

        propItem = new UIPackagePropItem(this, GameTools.GetComponent<Transform>(trans, "AwardProp"));
        propItem.Nonuse();
        propItem.Enable = false;
        img_box = GameTools.GetComponent<Image>(trans, "Img_jinbi");
        btn_ad = GameTools.GetComponent<Button>(trans, "Btn_libao");

        btn_queren = GameTools.GetComponent<Button>(trans, "Btn_queren");
		btn_queren.onClick.AddListener(() =>
		    {
                GUIEvent(GData.EVENT_CLOSE_GUI);
		    });
        btn_ad.onClick.AddListener(() =>
            {
                GUIEvent(1);
            });

        toShowInsterInterstital = false;
    }

    public void SetAwardInfo()
    {
        // Overwrites the static record, so any earlier award that was not settled is replaced.
        Props prop = currChapter.HandleGetAdAward();
        iTemplateId = prop.iTempleteId;
        iAwardCount = prop.iCurrStack;
        img_box.enabled = false;
        btn_ad.gameObject.SetActive(false);

        strIcon = prop.strIcon;
        propItem.Enable = true;
        propItem.Active();
        propItem.SetIsLock(false);
        propItem.SetIsNew(false);
        propItem.SetIcon(Resource.GetIcon(prop.strIcon, 60, 60, false, false));
        propItem.SetNumber(prop.iCurrStack);
        propItem.SetQualityIcon(CommonTexture.QualityIcon[(int)prop.Quality]);

        toGetAward = true;
    }

    public static void GetAward()
    {
        PropsManager.HandleGetProps(iTemplateId, iAwardCount);
        // Restarts the seen-use count so that later matching uses are measured against this grant.
        iUseCount = 0;
        toGetAward = false;
    }

    public override void GUIEvent(int eventType)
    {
		Control.audioManager.PlaySound("ui/yx_anniu");
        switch (eventType)
        {
            case GData.EVENT_CLOSE_GUI:
                // The relive counter is set only when the chapter actually starts.
                if(Control.chapterManager.StartChapter(currChapter))
                {
                    ChapterManager.iCurrReliveTime = 1;
                }
                break;
            case 1:
                toShowInsterInterstital = true;
                break;
        }
    }
    
    public override void Close()
    {
		Resource.FreeIcon(strIcon);
    }

}
