using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// One bag cell: the prop's icon, quality, count, new and selection marks, or a locked cell.
/// </summary>
public class UIPackagePropItem : UIBaseItem
{
    const float DOUBLE_CLICK_TIME = 0.3f;

    private RawImage rimag_icon;
    private Image imag_icon;
    private Image imag_new_flag;
    private Image imag_lock;
    private Image money_flag;
    private Image selected_flag;
    private Image quality_flag;

    private Text txt_number;

    private Button btn_click;

    private float clickTime = -1f;

    /// <summary>
    /// The prop the cell shows.
    /// </summary>
    public Props baseItem;

    public UIPackagePropItem(IGUI gui, Transform trans)
        : base(gui, trans)
    {
        rimag_icon = GameTools.GetComponent<RawImage>(trans, "RImg_icon");
        imag_icon = GameTools.GetComponent<Image>(trans, "Img_icon");
        quality_flag = GameTools.GetComponent<Image>(trans, "Img_quality_bg");
        selected_flag = GameTools.GetComponent<Image>(trans, "Img_selected_flag");
        imag_new_flag = GameTools.GetComponent<Image>(trans, "Img_flag");
        imag_lock = GameTools.GetComponent<Image>(trans, "Img_suoding");
        money_flag = GameTools.GetComponent<Image>(trans, "Img_jinbi");
        txt_number = GameTools.GetComponent<Text>(trans, "Txt_number");
        btn_click = GameTools.GetComponent<Button>(trans, "Btn_click");

        SetSelected(false);
    }

    //不使用此道具
    public void Nonuse()
    {
        baseItem = null;
        rimag_icon.gameObject.SetActive(false);
        imag_icon.gameObject.SetActive(false);
        imag_new_flag.gameObject.SetActive(false);
        imag_lock.gameObject.SetActive(false);
        money_flag.gameObject.SetActive(false);
        selected_flag.gameObject.SetActive(false);
        quality_flag.gameObject.SetActive(false);
        txt_number.gameObject.SetActive(false);
        btn_click.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Shows the icon, quality and count; the marks stay as they are set one by one.
    /// </summary>
    public override void Active()
    {
        rimag_icon.gameObject.SetActive(true);
        imag_icon.gameObject.SetActive(false);
        quality_flag.gameObject.SetActive(true);
        txt_number.gameObject.SetActive(true);
        btn_click.gameObject.SetActive(true);
    }

    /// <summary>
    /// A locked cell is a bag place not bought yet: only the lock shows.
    /// </summary>
    public void SetIsLock(bool ok)
    {
        imag_lock.gameObject.SetActive(ok);
        if (ok)
        {
            rimag_icon.gameObject.SetActive(false);
            quality_flag.gameObject.SetActive(false);
            txt_number.gameObject.SetActive(false);
        }
    }

    public void SetIsNew(bool ok)
    {
        imag_new_flag.gameObject.SetActive(ok);
    }

    public void SetIcon(Texture2D tex)
    {
        rimag_icon.gameObject.SetActive(true);
        imag_icon.gameObject.SetActive(false);
        rimag_icon.texture = tex;
    }

    /// <summary>
    /// For money and other built-in icons, which are sprites.
    /// </summary>
    public void SetSpriteIcon(Sprite sprite)
    {
        rimag_icon.gameObject.SetActive(false);
        imag_icon.gameObject.SetActive(true);
        imag_icon.sprite = sprite;
    }

    public Texture GetIcon()
    {
        return rimag_icon.texture;
    }

    /// <summary>
    /// A single prop shows no count unless hideOne is false.
    /// </summary>
    public void SetNumber(int value, bool hideOne = true)
    {
        txt_number.text = value.ToString();
        txt_number.enabled = !hideOne || value > 1;
    }

    public void SetQualityIcon(Sprite sprite)
    {
        quality_flag.sprite = sprite;
    }

    //是否选择要出售
    public void SetSelected(bool ok, bool to_sell = false)
    {
        selected_flag.gameObject.SetActive(ok);
        // In sell mode the money mark follows the selection.
        if (to_sell)
        {
            money_flag.gameObject.SetActive(ok);
        }
    }

    public void AddOnClickListen(UnityAction action)
    {
        // A reused cell runs only the latest actions.
        btn_click.onClick.RemoveAllListeners();
        btn_click.onClick.AddListener(action);
    }

    /// <summary>
    /// Call after AddOnClickListen, which clears the listeners. A second click within 0.3 s
    /// counts as a double click.
    /// </summary>
    public void AddOnDoubleClickListen(UnityAction action)
    {
        btn_click.onClick.AddListener(() =>
        {
            if (clickTime != -1f && Time.time - clickTime <= DOUBLE_CLICK_TIME)
            {
                clickTime = -1f;
                action();
                return;
            }
            clickTime = Time.time;
        });
    }

    /// <summary>
    /// Fills a cell from a prop, whose icon must be loaded. showNumber false hides the count, as
    /// for one piece of gear in a slot.
    /// </summary>
    public static void ModifyGameItemAttr(UIPackagePropItem item, Props prop, UnityAction onClick, bool showNumber = true, UnityAction onDoubleClick = null)
    {
        item.Active();
        item.baseItem = prop;
        item.SetIsLock(false);
        item.SetIsNew(prop.isNew);
        item.SetIcon(prop.icon);
        item.SetQualityIcon(CommonTexture.QualityIcon[prop.Quality]);
        item.SetNumber(prop.iCurrStack);
        if (!showNumber)
        {
            item.txt_number.enabled = false;
        }
        item.AddOnClickListen(onClick);
        if (onDoubleClick != null)
        {
            item.AddOnDoubleClickListen(onDoubleClick);
        }
    }
}
