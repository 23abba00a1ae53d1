/*
 * Lets the player enter a redeem code and send it to the server, then hides the button behind a
 * five-second countdown. fStartTime is -1 while idle. GUIEvent sets it when a code is sent, Action
 * counts down each frame, and ResetExchange restores the button and label when the time runs out.
 * A press outside the frame closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

using ComponentEngine;

public class ExchangeGUI : IGUI
{
    public const int EVENT_EXCHANGE = 12901;
    const int WAIT_TIME = 5;

	private Button btn_queren;

    private RectTransform outRect;
    private Vector2 clickPos;

    /// <summary>
    /// Time the code was sent, or -1 while no countdown runs; Action tests this value.
    /// </summary>
    private float fStartTime;
    private float fSurplusWait;

    private Image img_wait;
    private Text txt_exchange;
    private InputField inputField;

    private string strCode = string.Empty;
	
	public ExchangeGUI()
	{ }
	
	public override void Init()
	{
        iUiId = GUIDef.GUI_ExchangeGUI;

        outRect = GameTools.GetComponent<RectTransform>(trans, "img_dadikuang");

		btn_queren = GameTools.GetComponent<Button>(trans, "Btn_duihuan");
        img_wait = GameTools.GetComponent<Image>(trans, "Img_wait");
		txt_exchange = GameTools.GetComponent<Text>(trans, "Txt_exchange");
        inputField = GameTools.GetComponent<InputField>(trans, "InputField_shurukuang");
        inputField.placeholder.GetComponent<Text>().text = S._("请输入兑换码");

        ResetExchange();
        btn_queren.onClick.AddListener(delegate()
		{
            GUIEvent(EVENT_EXCHANGE);
		});
	}

    public void ResetExchange()
    {
        fStartTime = -1;
        btn_queren.gameObject.SetActive(true);
        img_wait.gameObject.SetActive(false);
        txt_exchange.text = S._("兑  换");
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
            case EVENT_EXCHANGE:
                {
                    // Empty input only shows a tip: nothing is sent and no countdown starts.
                    if (inputField.text == null || inputField.text == string.Empty)
                    {
                        Control.guiManager.OpenGUI(new TipsInfoGUI(2.0f, S._("请输入兑换码!!")));
                    }
                    else
                    {
                        Control.netManager.SendRedeemCode(inputField.text);
                        // The button stays hidden until the countdown ends, so no code can be sent
                        // again during the wait.
                        btn_queren.gameObject.SetActive(false);
                        img_wait.gameObject.SetActive(true);
                        fStartTime = Time.time;
                    }
                }
                break;
        }
	}

	public override void Action()
	{
        if (isFocus)
        {
            if (Control.inputManager.GetMouseButtonDown(0))
            {
                clickPos = Control.inputManager.MousePosition;
                if (RectTransformUtility.RectangleContainsScreenPoint(outRect, clickPos))
                { }
                else
                {
                    GUIEvent(GData.EVENT_CLOSE_GUI);
                }
            }
        }

        // Runs even without focus, so the countdown continues while other dialogs are on top.
        if (fStartTime != -1)
        {
            // For example, 1.3 s after sending, 3.7 s remain and the label shows 3; at 0 or less
            // the dialog resets.
            fSurplusWait = WAIT_TIME - (Time.time - fStartTime);
            txt_exchange.text = ((int)fSurplusWait).ToString();
            if (fSurplusWait <= 0)
            {
                ResetExchange();
            }
        }
	}

}
