/*
 * Store slot for a prop, binding icon, quality background, new flag, currency icon, selection
 * frame, count, price and click button by child name. Nonuse hides every part for an empty slot,
 * and Active shows them again except the new flag and the selection frame. SetSelected switches
 * between plain selection, which toggles only the frame, and sell mode, where the frame and
 * currency icon toggle together. IsSelectedToSell reads that state back from the mode and the
 * visibility of both parts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINpcStorePropItem : UIBaseItem
{
    private RawImage rimag_icon;
    private Image imag_new_flag;
    private Image money_flag;
    private Image selected_flag;
    private Image quality_flag;

    private Text txt_number;
    private Text txt_money;

    private Button btn_click;
    private bool isSellMode;

    public Props prop;

    public UINpcStorePropItem(IGUI gui, Transform trans)
        : base(gui, trans)
    {
        this.rimag_icon = GameTools.GetComponent<RawImage>(trans, "RImg_icon");

        this.quality_flag = GameTools.GetComponent<Image>(trans, "Img_quality_bg");

        this.selected_flag = GameTools.GetComponent<Image>(trans, "Img_selected_flag");

        this.imag_new_flag = GameTools.GetComponent<Image>(trans, "Img_flag");
        this.money_flag = GameTools.GetComponent<Image>(trans, "Img_jinbi");

        this.txt_number = GameTools.GetComponent<Text>(trans, "Txt_number");
        this.txt_money = GameTools.GetComponent<Text>(trans, "Txt_jiage");

        this.btn_click = GameTools.GetComponent<Button>(trans, "Btn_click");

        // Starts outside sell mode with the selection frame hidden.
        this.SetSelected(false);
    }

    //不使用此道具
    public void Nonuse()
    {
        this.rimag_icon.gameObject.SetActive(false);
        this.imag_new_flag.gameObject.SetActive(false);
        this.money_flag.gameObject.SetActive(false);
        this.selected_flag.gameObject.SetActive(false);
        this.quality_flag.gameObject.SetActive(false);
        this.txt_number.gameObject.SetActive(false);
        this.btn_click.gameObject.SetActive(false);
        this.txt_money.gameObject.SetActive(false);
    }

    public void Active()
    {
        this.rimag_icon.gameObject.SetActive(true);
        this.money_flag.gameObject.SetActive(true);
        // Active does not touch the new flag, so after Nonuse it stays hidden, and the frame stays
        // off until SetSelected is called again.
        this.selected_flag.gameObject.SetActive(false);
        this.quality_flag.gameObject.SetActive(true);
        this.txt_number.gameObject.SetActive(true);
        this.btn_click.gameObject.SetActive(true);
        this.txt_money.gameObject.SetActive(true);
    }

    public void SetQualityIcon(Sprite sprite)
    {
        this.quality_flag.sprite = sprite;
    }

    public void SetPrice(int value)
    {
        this.txt_money.text = value.ToString();
    }

    public void SetIcon(Texture2D tex)
    {
        this.rimag_icon.texture = tex;
    }

    public void SetSellFlag(int flag)
    {
        // flag is used directly as an index into CommonTexture.EconomicIcon.
        this.money_flag.sprite = CommonTexture.EconomicIcon[flag];
    }

    public Texture2D GetIcon()
    {
        if (this.rimag_icon.texture == null)
        {
            return null;
        }

        // The cast throws if the RawImage holds a texture that is not a Texture2D; SetIcon only
        // assigns Texture2D.
        return (Texture2D)this.rimag_icon.texture;
    }

    public void SetNumber(string value)
    {
        this.txt_number.text = value;
    }

    public void AddOnClickListen(UnityEngine.Events.UnityAction action)
    {
        // Clearing first leaves one code-added handler, so a reused slot does not also fire the
        // previous prop's action.
        this.btn_click.onClick.RemoveAllListeners();
        this.btn_click.onClick.AddListener(action);
    }

    //是否处于选择要出售的状态
    public bool IsSelectedToSell
    {
        get
        {
            // Only true in sell mode with both the frame and the currency icon shown, so after
            // Nonuse or SetSelected(false, true) it is false.
            return this.isSellMode && this.selected_flag.gameObject.activeSelf &&
                   this.money_flag.gameObject.activeSelf;
        }
    }

    //是否选择要出售
    public void SetSelected(bool ok, bool to_sell = false)
    {
        // Each call resets the mode: SetSelected(true) after a sell selection leaves the frame
        // shown but makes IsSelectedToSell false.
        this.isSellMode = to_sell;
        if (to_sell)
        {
            if (ok)
            {
                this.selected_flag.gameObject.SetActive(true);
                this.money_flag.gameObject.SetActive(true);
            }
            else
            {
                this.selected_flag.gameObject.SetActive(false);
                this.money_flag.gameObject.SetActive(false);
            }
            // Outside sell mode the currency icon keeps whatever visibility it had.
            return;
        }

        if (ok)
        {
            this.selected_flag.gameObject.SetActive(true);
        }
        else
        {
            this.selected_flag.gameObject.SetActive(false);
        }
    }
}
