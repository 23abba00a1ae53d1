using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One bar of the enchant rate strip: its width is the attribute's share of the chances, its x
/// where the bars before it end, and its label the rate.
/// </summary>
public class UIEnchantRateItem : UIBaseItem
{
    private Text txt_rate;

    public UIEnchantRateItem(Transform trans)
        : base(null, trans)
    {
        txt_rate = GameTools.GetComponent<Text>(trans, "Txt_rate");
    }

    public void Nonuse()
    {
        gameObject.SetActive(false);
    }

    public override void Active()
    {
        gameObject.SetActive(true);
    }

    public void SetRate(string rate)
    {
        txt_rate.text = rate;
    }

    public void SetWidth(float width)
    {
        RectTrans.sizeDelta = new Vector2(width, RectTrans.sizeDelta.y);
    }

    public void SetX(float x)
    {
        RectTrans.anchoredPosition = new Vector2(x, RectTrans.anchoredPosition.y);
    }
}
