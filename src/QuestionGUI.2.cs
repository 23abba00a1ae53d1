using UnityEngine.UI;

/// <summary>
/// Yes/no dialog. With a positive price it shows the question beside a currency icon and amount;
/// otherwise it shows the question alone.
/// </summary>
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
    /// -1 means no price. Only a value above zero switches Init to the priced layout, so a price of
    /// 0 shows the plain layout.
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

    /// <summary>
    /// Priced form: always shows both OK and Cancel, each with its default image, because strOk and
    /// strCancel stay null.
    /// </summary>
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
        iGuid = 102;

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

        // The centre OK button is used only when the single-button form is asked for; otherwise
        // the OK/Cancel pair is used.
        if (onlyOkButton)
        {
            btn_ok.gameObject.SetActive(false);
            btn_cancel.gameObject.SetActive(false);
        }
        else {
            btn_center_ok.gameObject.SetActive(false);
        }
        // A null caption keeps the button's image and hides its text; a given caption hides the
        // image instead.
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


        if(toConsumeMoney > 0){//消费类型

            txt_money.text = string.Format("+{0}", toConsumeMoney);

            txt_no_tex.gameObject.SetActive(false);

            txt_had_tex.text = question;

            // money_type indexes EconomicIcon directly with no range check, so it must be a valid
            // icon index.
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
        // After Close, a late OK or Cancel finds guievent null, skips the callback and only closes
        // the GUI.
        question = null;
        guievent = null;
    }

    public override void GUIEvent(int eventType)
    {
        MySceneManager.isTouchGUIButton = true;
        Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
        switch (eventType)
        {
            case EVENT_OK:
                // The callback runs before the GUI is closed, so a handler still sees the dialog
                // open.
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
