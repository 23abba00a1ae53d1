/*
 * Drives the death screen: a 5.4-second countdown offers a paid relive, a free relive through a
 * video ad, or giving up. Init wires the buttons, reads the diamond cost from ChapterManager and
 * starts in the countdown state. Action advances the countdown each frame; when time runs out it
 * takes the same cancel path as the give-up button. That path switches to the back-to-town state,
 * where a message fades in and a click on the prompt returns to town. A paid relive checks and
 * charges diamonds, and can also be completed after the store closes through OnStoreUiClose.
 */
using UnityEngine.UI;
using UnityEngine;

public class ReliveGUI : IGUI
{
    /// <summary>
    /// ECountDown runs the timer; EBackToTown fades in the message and waits for a click.
    /// </summary>
    private enum EStatus
    {
        ECountDown,
        EBackToTown,
    }

    /// <summary>
    /// Event ids handled by this class's own GUIEvent.
    /// </summary>
    private const int EVENT_BACKTOTOWN = 12101;
    private const int EVENT_RELIVE = 12102;
    private const int EVENT_CANCEL = 12103;

    private const int EVENT_FREE_RELIVE = 12104;
    /// <summary>
    /// The background shader's _Range at the start of the countdown.
    /// </summary>
    private const float RELIVE_BG_RANGE = 0.67f;

    private UnityEngine.UI.Button btn_relive;
    private UnityEngine.UI.Button btn_free_relive;

    private UnityEngine.UI.Button btn_cancel;
    
    private UnityEngine.UI.Text consumeValue;

    Sprite[] CountDown;
    Text txt_des;
    Text txt_back_to_town;
    Text txt_fuhuo;
    Text txt_free_fuhuo;
    Text txt_cancel;
    float startTime;
    float stayTime;

    Image img_number;
    Image img_relive;
    Color txt_des_color;
    /// <summary>
    /// Countdown length in seconds; it yields indices from 5 down to 0 into CountDown.
    /// </summary>
    const float WAIT_TIME = 5.4f;
    int iConsume;
    /// <summary>
    /// Mask from 0 to 49999, chosen in Init and XORed into iConsume by the Consume property.
    /// </summary>
    int RandomValue;
    Image img_bg;
    Material material;

    Vector2 clickPos;

    ReliveGUI.EStatus status;

    private Transform fuhuo_list;

    public override void Init()
    {
        iUiId = GUIDef.GUI_ReliveGUI;
        isFullScreen = true;
        // Picked before Consume is first written, because a value stored under one mask reads back
        // wrong under another.
        RandomValue = Random.Range(0, 50000);
        fuhuo_list = GameTools.GetComponent<Transform>(trans, "Fuhuo_List");
        btn_relive = GameTools.GetComponent<Button>(fuhuo_list, "Btn_fuhuo");
        btn_free_relive = GameTools.GetComponent<Button>(fuhuo_list, "Btn_mianfei_fuhuo");

        btn_relive.onClick.AddListener(() =>
        {
            MySceneManager.isTouchGUIButton = true;
            GUIEvent(EVENT_RELIVE);
        });

        btn_cancel = GameTools.GetComponent<Button>(fuhuo_list, "Btn_bufuhuo");
        btn_cancel.onClick.AddListener(() => GUIEvent(EVENT_CANCEL));
        Consume = 0;
        CountDown = new Sprite[6];
        CountDown[0] = GameTools.GetComponent<Image>(trans, "Img_daojishi0").sprite;
        CountDown[1] = GameTools.GetComponent<Image>(trans, "Img_daojishi1").sprite;
        CountDown[2] = GameTools.GetComponent<Image>(trans, "Img_daojishi2").sprite;
        CountDown[3] = GameTools.GetComponent<Image>(trans, "Img_daojishi3").sprite;
        CountDown[4] = GameTools.GetComponent<Image>(trans, "Img_daojishi4").sprite;
        CountDown[5] = GameTools.GetComponent<Image>(trans, "Img_daojishi5").sprite;
        txt_des = GameTools.GetComponent<Text>(trans, "Txt_miaoshu");//从此再没人见过你
        txt_des.text = S._("从此再没人见过你");
        txt_des.enabled = false;
        txt_des_color = txt_des.color;
        // The message starts faint at alpha 0.2 and is faded up in Action once the back-to-town
        // state begins.
        txt_des_color.a = 0.2f;
        txt_des.color = txt_des_color;
        txt_fuhuo = GameTools.GetComponent<Text>(btn_relive.transform, "Txt_fuhuo");

        txt_free_fuhuo = GameTools.GetComponent<Text>(btn_free_relive.transform, "Txt_mianfei_fuhuo");

        txt_fuhuo.text = S._("复活");
        txt_free_fuhuo.text = S._("免费复活");

        txt_cancel = GameTools.GetComponent<Text>(btn_cancel.transform, "Txt_cancel");
        txt_cancel.text = S._("放弃");
        consumeValue = GameTools.GetComponent<Text>(btn_relive.transform, "Txt_xiaohao");
        txt_back_to_town = GameTools.GetComponent<Text>(trans, "Txt_fanhuizhucheng");
        txt_back_to_town.text = S._("点击屏幕返回主城\n（游戏进度将回到冒险前）");
        txt_back_to_town.enabled = false;
        startTime = Time.time;
        img_relive = GameTools.GetComponent<Image>(btn_relive.transform, "Img_fuhuoxiaohaotubioa");
        // Starts on the image that supplies CountDown[5], matching the first frame of the
        // countdown.
        img_number = GameTools.GetComponent<Image>(trans, "Img_daojishi5");
        img_bg = GameTools.GetComponent<Image>(trans, "Img_bg");
        material = img_bg.material;
        material.SetFloat("_Range", RELIVE_BG_RANGE);
        Consume = ChapterManager.GetReliveConsume();
        consumeValue.text = Consume.ToString();
        status = ReliveGUI.EStatus.ECountDown;
        GpDeviceInterface.GetVideoAdStatus();
        btn_free_relive.onClick.AddListener(() => {
            GUIEvent(EVENT_FREE_RELIVE);
        });

        // The free relive button is kept only when Control.existAd is true and
        // ChapterManager.iCurrReliveTime equals 1.
        if(Control.existAd == false || ChapterManager.iCurrReliveTime != 1){

            btn_free_relive.gameObject.SetActive(false);
            txt_free_fuhuo.enabled = false;
        }
    }

    /// <summary>
    /// Reads and writes the relive cost XORed with RandomValue, so iConsume never holds the plain
    /// amount.
    /// </summary>
    private int Consume
    {
        get
        {
            return iConsume ^ RandomValue;
        }
        set
        {
            iConsume = value ^ RandomValue;
        }
    }

    public override void Action()
    {
        if (!isFocus)
        {
            return;
        }
        switch (status)
        {
            
            case ReliveGUI.EStatus.ECountDown:
                // startTime is -1 once the cancel path has run.
                if (startTime != -1)
                {
                    stayTime += Time.deltaTime;
                    // Reaching WAIT_TIME takes the same path as the give-up button.
                    if (stayTime >= WAIT_TIME)
                    {
                        GUIEvent(EVENT_CANCEL);
                    }
                    else
                    {
                        // The background shader range fades from RELIVE_BG_RANGE to 0 over the
                        // countdown. At 2.7s it is about 0.335.
                        material.SetFloat("_Range", Mathf.Lerp(RELIVE_BG_RANGE, 0, stayTime / WAIT_TIME));
                        // The floor of the remaining time picks the digit: at 0s, 5.4 gives 5; at
                        // 0.5s, 4.9 gives 4; just before 5.4s the index is 0.
                        img_number.sprite = CountDown[Mathf.FloorToInt(WAIT_TIME - stayTime)];
                    }
                }
                break;
            case ReliveGUI.EStatus.EBackToTown:
                // Alpha grows by the frame time from 0.2 and reaches 1 after about 0.8s. Only then
                // is the prompt shown and a release inside it accepted.
                if (txt_des_color.a >= 1)
                {
                    txt_back_to_town.enabled = true;
                    if (Control.inputManager.GetMouseButtonUp(0))
                    {
                        clickPos = Control.inputManager.MousePosition;
                        if (RectTransformUtility.RectangleContainsScreenPoint(txt_back_to_town.rectTransform, clickPos))
                        {
                            GUIEvent(EVENT_BACKTOTOWN);
                        }
                    }
                }
                else
                {
                    txt_des_color.a += Time.deltaTime;
                    txt_des.color = txt_des_color;
                }
                break;
        }
    }


    public override void Close()
    {
        // Removes the banner that the cancel path shows.
        GpDeviceInterface.GoogleRemoveBanner();
    }

    public override void GUIEvent(int eventType)
    {
        MySceneManager.isTouchGUIButton = true;
        Control.audioManager.PlaySound("ui/yx_anniu", 0, 0);
        switch (eventType)
        {
            case EVENT_BACKTOTOWN:
                //回到主城播放横版插屏广告
                GpDeviceInterface.PlayInterstital(-1,-1);
                Control.mySceneManager.BackToTown(false);
                break;
            case EVENT_CANCEL:
                // Hides all relive controls, stops the countdown, zeroes the background range, and
                // shows the message and the banner.
                img_number.enabled = false;
                btn_cancel.gameObject.SetActive(false);
                btn_relive.gameObject.SetActive(false);
                txt_fuhuo.enabled = false;
                txt_cancel.enabled = false;
                img_relive.enabled = false;
                txt_des.enabled = true;
                consumeValue.enabled = false;
                startTime = -1f;
                status = ReliveGUI.EStatus.EBackToTown;
                material.SetFloat("_Range", 0);
                Control.audioManager.PlayMusic(EMUSIC_TYPE.EMUSIC_BACK_TO_TOWN);
                GpDeviceInterface.GoogleShowBanner(0,14);
                break;
            case EVENT_RELIVE:
                //检测是否具有足够钻石，如果有，那么复活

                if (!PropsManager.CheckHadEnoughProps((int)EComsumeType.EDiamond, Consume, true, new OnUIClose(OnStoreUiClose)))
                    break;
                DoRelive();
                break;
            case EVENT_FREE_RELIVE:
                //播放获取今日免费复活次数
                if (!GpDeviceInterface.existVideoAd) { GpDeviceInterface.PostMsg("please wait,the video is loading…"); }
                GpDeviceInterface.PlayVideoAD(iUiId);
                break;
        }
    }

    /// <summary>
    /// Repeats the diamond check with false as the third argument, and relives only if it passes.
    /// </summary>
    public void OnStoreUiClose()
    {
        //检测是否具有足够钻石，如果有，那么复活
        if (!PropsManager.CheckHadEnoughProps((int)EComsumeType.EDiamond, Consume, false))
            return;
        //复活逻辑
        DoRelive();
    }

    void DoRelive()
    {
        // Revives the player, charges the cost, then routes the player from the current position
        // to the battle entry point.
        Control.playerManager.HandleRelivePlayer();
        // Diamonds are charged here, the same type as in the check above.
        PlayerManager.currRecord.ModifyDiamond(-Consume, S._("复活"));
        MySceneManager.currSceneLayout.WayToPoint(PlayerManager.currPlayerPos.CurrPosition, SceneLayout.curr_enter_battle_pos);
    }

}
