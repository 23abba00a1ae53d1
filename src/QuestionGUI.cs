/*
 * Holds a confirmation dialog and the answer handlers it drives. QuestionGUI shows a question,
 * optionally with a currency cost, and on OK or Cancel calls the matching method of its IGUIEvent
 * and then closes itself. Each handler class carries the state for one kind of question, such as
 * items to sell, a chest to open or an unlock price, and acts on the OK answer. Most Cancel
 * handlers also close the dialog themselves.
 */
using UnityEngine;
using UnityEngine.UI;
using ComponentEngine;
public class BackToTownQuestion : IGUIEvent
{
    bool useSpecialProp;
    /// <summary>
    /// Static, so the template from the most recently constructed question stays visible elsewhere;
    /// FinishFasterChapterQuestion resets it to -1.
    /// </summary>
    public static int iTemplate;
    public BackToTownQuestion(int template = -1, bool ok = false)
    {
        this.useSpecialProp = ok;
        iTemplate = template;
    }
	public void ProcessOK ()
	{
        // With the special prop, an interstitial plays and the bag opens in harvest-only mode;
        // otherwise the scene goes back to town, always with false on this branch.
        if (useSpecialProp)
        {
            GpDeviceInterface.PlayInterstital(-1, -1);
            Control.guiManager.OpenGUI(new PackageGUI(true));
        }
        else
        {
            Control.mySceneManager.BackToTown(useSpecialProp);
        }
	}
	public void ProcessCancel ()
	{
		// Every question closes the dialog screen.
		Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
    }
}
public class ContinueLastChapterQuestion : IGUIEvent
{
    public void ProcessOK()
    {
        // Equipment is reloaded from the record before the last chapter resumes.
        Control.playerManager.LoadEquipmentRecord(false);
        Control.chapterManager.ContinueLastChapter();
    }
    public void ProcessCancel()
    {
        // Declining passes false for the current chapter before the dialog closes.
        Control.mySceneManager.HandleCurrChapterToGet(false);
        Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
    }
}
public class ExistGameQuestion : IGUIEvent
{
	public void ProcessOK ()
	{
       Control.QuitGame();
	}
	public void ProcessCancel ()
	{
		Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
    }
}

public class FinishFasterChapterQuestion : IGUIEvent
{
    public void ProcessOK()
    {
        // Clears the back-to-town template before opening the harvest-only bag.
        BackToTownQuestion.iTemplate = -1;
        Control.guiManager.OpenGUI(new PackageGUI(true));
        Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
    }
    public void ProcessCancel()
    {
    }
}
public class GotoNextLayerQuestion : IGUIEvent
{
    public void ProcessOK()
    {
        Control.chapterManager.GotoNextLayer();
    }
    public void ProcessCancel()
    {
        Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
    }
}

/// <summary>
/// 去购买
/// </summary>
public class GoToStoreQuestion : IGUIEvent
{
    OnUIClose ui_event;
    public GoToStoreQuestion(OnUIClose ui_event = null)
    {
        this.ui_event = ui_event;
    }
    public void ProcessOK()
    {
        // The close callback, possibly null, is passed on to the store screen.
        Control.guiManager.OpenGUI(new StoreGUI(ui_event));
        Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
    }
    public void ProcessCancel()
    {
        Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
    }
}
/// <summary>
/// 一键出售
/// </summary>
public class OnKeySellQuestion : IGUIEvent
{
    System.Collections.Generic.List<Props> toSell;
    int iTotalSellGold;
    public OnKeySellQuestion(System.Collections.Generic.List<Props> list, int gold)
    {
        toSell = list;
        iTotalSellGold = gold;
    }
    public void ProcessOK()
    {
        // The listed items are removed first; then the precomputed gold total is added and a tip
        // shows the amount, e.g. "x120" for 120 gold.
        PropsManager.HandleSellOrDelProps(toSell);
        PlayerManager.currRecord.ModifyGold(iTotalSellGold,S._("一键出售"));
        Control.guiManager.OpenGUI(new TipsInfoGUI(2f, string.Format(S._("获得黄金 x{0}"), iTotalSellGold)));
    }
    public void ProcessCancel()
    {
        Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
    }
}
public class OpenTreasureChestQuestion : IGUIEvent
{
    Props prop;
    DomeUnitCore unit;
    ChestsTrigger chest;
    public OpenTreasureChestQuestion(ChestsTrigger chest, DomeUnitCore unit)
    {
        this.chest = chest;
        this.unit = unit;
    }
    public void ProcessOK()
    {
        // Without enough of the chest's cost currency the method returns, and QuestionGUI still
        // closes the dialog, so the chest stays untriggered.
        if (false == PropsManager.CheckHadEnoughProps((int)chest.treasureChest.Type, chest.treasureChest.iComsumeValue))
        {
            return;
        }
        ChestsTrigger.OpenTreasureChest(chest.treasureChest,unit);
        // The chest is marked triggered and the scene layout is notified only after it has been
        // opened.
        chest.hadTrigger = true;
        SceneLayout.TriggerUnit(unit);
        Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
    }
    public void ProcessCancel()
    {
        Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
    }
}

public class ToDelPropsQuestion : IGUIEvent
{
    Props prop;
    public ToDelPropsQuestion(Props props)
    {
        prop = props;
    }
    /// <summary>
    /// The item is not added here; OnPackageGUIClose does that once the bag opened by this method
    /// is closed.
    /// </summary>
    public void ProcessOK()
    {
        //选择装备
        Control.guiManager.OpenGUI(new PackageGUI(false, OnPackageGUIClose));
        Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
    }
    public void ProcessCancel()
    {
        Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
    }
    public void OnPackageGUIClose()
    {
        // Shown as gained at the current player's name position, then handed to the bag.
        Control.mainGUI.AppendGainProp(PlayerManager.currPlayerUnit.NamePos, prop);
        PropsManager.HandleGetProps(prop,true);
    }
}
public class UnlockPackageQuestion : IGUIEvent
{
    int Type;
    int iValue;
    public UnlockPackageQuestion(int type,int value)
    {
        Type = type;
        iValue = value;
    }
    public void ProcessOK()
    {
        // Payment is checked first; only when there is enough is the value of that type spent and
        // the bag unlocked.
        if (false == PropsManager.CheckHadEnoughProps(Type, iValue))
        {
            return;
        }
        PropsManager.HandleUsePropsByTemplateId(Type, iValue,S._("开启背包"),false);
        PropsManager.HanleUnlockPackage();
    }
    public void ProcessCancel()
    {
        Control.guiManager.CloseGUI(GUIDef.GUI_QuestionGUI);
    }
}
public class QuestionGUI : IGUI
{
    private const int EVENT_OK = 10101;

    private const int EVENT_CANCEL = 10102;

    /// <summary>
    /// 事件
    /// </summary>
    private IGUIEvent guievent;
    /// <summary>
    /// 询问信息
    /// </summary>
    private string question;

    private int money_type;

    /// <summary>
    /// -1 means no cost. Only the money constructor sets it, and only a value above zero selects
    /// the cost layout.
    /// </summary>
    private int toConsumeMoney = -1;

    private Text txt_no_tex;

    private Text txt_had_tex;

    private Image imag_icon;

    private Text txt_money;

    private Button btn_ok;

    private Button btn_cancel;

    private Button btn_center_ok;

    private Text txt_ok;

    private Text txt_cancel;

    private Image img_ok;

    private Image img_cancel;

    private string strOk;

    private string strCancel;

    /// <summary>
    /// Only the first constructor sets this and the label strings, so the money constructor leaves
    /// both buttons with their image labels.
    /// </summary>
    private bool onlyOkButton;
    /// <summary>
    /// constructor
    /// </summary>
    public QuestionGUI(string question,IGUIEvent guievent, bool only_ok_button = false, string ok = null, string cancel = null)
    {
        this.question = question;
        this.guievent = guievent;
        strOk = ok;
        strCancel = cancel;
        onlyOkButton = only_ok_button;
    }

    public QuestionGUI(string question, IGUIEvent guievent,int money_type, int money)
    {
        this.question = question;
        this.guievent = guievent;
        toConsumeMoney = money;
        this.money_type = money_type;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public override void Init()
    {
        iUiId = GUIDef.GUI_QuestionGUI;

        txt_no_tex = GameTools.GetComponent<Text>(trans, "Txt_maizuanshitishi");

        txt_had_tex = GameTools.GetComponent<Text>(trans, "Txt_querenwenzi");

        txt_money = GameTools.GetComponent<Text>(trans, "Txt_huodejinbishu");

        imag_icon = GameTools.GetComponent<Image>(trans, "Img_jinbi");

        btn_ok = GameTools.GetComponent<Button>(trans, "Btn_queren");

        btn_cancel = GameTools.GetComponent<Button>(trans, "Btn_quxiao");

        btn_center_ok = GameTools.GetComponent<Button>(trans, "Btn_queren_center");

        txt_ok = GameTools.GetComponent<Text>(btn_ok.transform, "Txt_ok");

        txt_cancel = GameTools.GetComponent<Text>(btn_cancel.transform, "Txt_cancel");

        img_ok = GameTools.GetComponent<Image>(btn_ok.transform, "Img_queren");

        img_cancel = GameTools.GetComponent<Image>(btn_cancel.transform, "Img_quxiao");

        // Single-button mode shows the centred OK button instead of the OK and Cancel pair.
        if (onlyOkButton)
        {
            btn_ok.gameObject.SetActive(false);
            btn_cancel.gameObject.SetActive(false);
        }
        else {
            btn_center_ok.gameObject.SetActive(false);
        }
        // A null label keeps the button's image and hides its text; a given label shows the text
        // and hides the image.
        if (strOk == null)
        {
            txt_ok.enabled = false;           
        }
        else
        {
            txt_ok.text = strOk;
            img_ok.enabled = false;
        }

        if (strCancel == null)
        {
            txt_cancel.enabled = false;
        }
        else
        {
            txt_cancel.text = strCancel;
            img_cancel.enabled = false;
        }
        btn_ok.onClick.AddListener(() => GUIEvent(EVENT_OK));

        btn_center_ok.onClick.AddListener(() => GUIEvent(EVENT_OK));
        

        btn_cancel.onClick.AddListener(() => GUIEvent(EVENT_CANCEL));


        // A cost of 50 shows "+50" with the icon for money_type, and the question moves to the
        // other text field.
        if(toConsumeMoney > 0){//消费类型

            txt_money.text = string.Format("+{0}", toConsumeMoney);

            txt_no_tex.gameObject.SetActive(false);

            txt_had_tex.text = question;

            imag_icon.sprite = CommonTexture.EconomicIcon[money_type];
        }else
        {
            txt_no_tex.text = question;

            txt_had_tex.gameObject.SetActive(false);

            imag_icon.gameObject.SetActive(false);

            txt_money.gameObject.SetActive(false);
        }
    }

    

    /// <summary>
    /// 关闭gui
    /// </summary>
    public override void Close()
    {
        // With the handler cleared, a click arriving after closing only plays a sound and closes.
        question = null;
        guievent = null;
    }

    public override void GUIEvent(int eventType)
    {
        // Flags the press as a GUI touch; the dialog closes after either answer, even when the
        // handler returned early.
        MySceneManager.isTouchGUIButton = true;
        Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
        switch (eventType)
        {
            case EVENT_OK:
                if (guievent != null)
                {
                    guievent.ProcessOK();
                    
                }
                Control.guiManager.CloseGUI(iUiId);
                break;
            case EVENT_CANCEL:
                if (guievent != null) { guievent.ProcessCancel(); }

                Control.guiManager.CloseGUI(iUiId);
                break;
        }
    }

  
}
