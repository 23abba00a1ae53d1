/*
 * One line of attribute text in a layout. The constructor sets its minimum height, alignment and
 * font size and hides the lock icon; InitAttr sets the text and can place the lock just past its
 * end.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAttrItem : UIBaseItem
{
    private Text txt_value;
    private Image imag_lock;
    private int iMinAttack;
    private int iMaxAttack;
    private LayoutElement layoutElement;

    public UIAttrItem(Transform trans, TextAnchor alignmet = TextAnchor.MiddleLeft, int fontsize = 18, float min_height = 30) : base(null, trans)
    {
        layoutElement = trans.GetComponent<LayoutElement>();
        layoutElement.minHeight = min_height;
        txt_value = GameTools.GetComponent<Text>(trans, "Txt_attr");
        imag_lock = GameTools.GetComponent<Image>(trans, "Img_suoding");
        imag_lock.enabled = false;
        txt_value.alignment = alignmet;
        txt_value.fontSize = fontsize;
    }

    public void InitAttr(string name, bool lock_attr = false)
    {
        txt_value.text = name;
        if (lock_attr)
        {
            imag_lock.enabled = true;
            // x is the text's local x plus its preferred width plus its rect's left offset plus
            // the lock's width; for example 0 + 120 + (-100) + 20 = 40. y and z are kept.
            imag_lock.rectTransform.localPosition =
                new
                    Vector3(txt_value.rectTransform.localPosition.x + txt_value.preferredWidth +
                             txt_value.rectTransform.rect.x + imag_lock.rectTransform.rect.width,
                        imag_lock.rectTransform.localPosition.y, imag_lock.rectTransform.localPosition.z);
        }
    }

    public void AddOutLine()
    {
        // Each call adds another Outline component.
        txt_value.gameObject.AddComponent<Outline>();
    }

    public void SetTextColor(Color color)
    {
        txt_value.color = color;
    }
}
