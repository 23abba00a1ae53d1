using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the enchant preview: an attribute the enchant may give.
/// </summary>
public class UIEnchantAttrItem : UIBaseItem
{
    private Text txt_attr;

    public UIEnchantAttrItem(Transform trans)
        : base(null, trans)
    {
        txt_attr = GameTools.GetComponent<Text>(trans, "Txt_attr");
    }

    public void Nonuse()
    {
        gameObject.SetActive(false);
    }

    public override void Active()
    {
        gameObject.SetActive(true);
    }

    public void SetAttr(string attr)
    {
        txt_attr.text = attr;
    }
}
