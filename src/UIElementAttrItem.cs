using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One element row of the fight panel: the element's attack and defence icons and values.
/// </summary>
public class UIElementAttrItem : UIBaseItem
{
    private Image img_attack;
    private Image img_defense;
    private Text txt_attack;
    private Text txt_defense;

    public UIElementAttrItem(IGUI gui, Transform trans)
        : base(gui, trans)
    {
        img_attack = GameTools.GetComponent<Image>(trans, "Img_gongji");
        img_defense = GameTools.GetComponent<Image>(trans, "Img_fangyu");
        txt_attack = GameTools.GetComponent<Text>(trans, "Txt_gongjizhi");
        txt_defense = GameTools.GetComponent<Text>(trans, "Txt_fangyuzhi");
    }

    public void InitAttr(Sprite attack_icon, Sprite defense_icon, int attack, int defense)
    {
        img_attack.sprite = attack_icon;
        img_defense.sprite = defense_icon;
        txt_attack.text = attack.ToString();
        txt_defense.text = defense.ToString();
    }

    /// <summary>
    /// The row was added to the panel's list for one fight, so it goes with it.
    /// </summary>
    public override void Free()
    {
        trans.SetParent(null);
        Object.Destroy(gameObject);
    }
}
