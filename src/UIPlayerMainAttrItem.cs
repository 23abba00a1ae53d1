/*
 * Keeps a health bar and an energy bar, each with a "curr/max" text, in step with one combat
 * component. InitAttr draws the component's current values and subscribes OnAttrChange to its
 * change delegate. After that, each change to a current or maximum value redraws the matching bar.
 * Free unsubscribes and drops the component, and InitAttr calls Free first, so rebinding to
 * another component does not leave the old subscription behind.
 */
using ComponentEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's health and energy bars on the dungeon screen; they follow every change of the
/// player's combat values until freed.
/// </summary>
public class UIPlayerMainAttrItem : UIBaseItem
{
    private Image imag_hp;
    private Image imag_energy;
    private Text txt_hp;
    private Text txt_energy;
    private CombatPartComponent fightAttr;

    public UIPlayerMainAttrItem(IGUI gui, Transform trans)
        : base(gui, trans)
    {
        Transform attr = trans.FindChild("PlayerMainAttr");
        imag_hp = GameTools.GetComponent<Image>(attr, "Img_xuetiao");
        txt_hp = GameTools.GetComponent<Text>(attr, "Txt_shengmingzhi");
        imag_energy = GameTools.GetComponent<Image>(attr, "Img_nengliangtiao");
        txt_energy = GameTools.GetComponent<Text>(attr, "Txt_nengliangzhi");
    }

    public void InitAttr(CombatPartComponent attr)
    {
        Free();
        fightAttr = attr;
        SetValue(imag_hp, txt_hp, attr.iCurrHp, attr.iMaxHp);
        SetValue(imag_energy, txt_energy, attr.iCurrEnergy, attr.iMaxEnergy);
        fightAttr.CombatAttrChangeDelegate += OnAttrChange;
    }

    /// <summary>
    /// Attribute types other than these four are ignored. The bar is drawn from the curr and max
    /// passed with the event, not read back from the component.
    /// </summary>
    void OnAttrChange(DomeUnitCore unit, EnumAttrType type, int curr, int max)
    {
        switch (type)
        {
            case EnumAttrType.iCurrHp:
            case EnumAttrType.iMaxHp:
                SetValue(imag_hp, txt_hp, curr, max);
                break;
            case EnumAttrType.iCurEnergy:
            case EnumAttrType.iMaxEnergy:
                SetValue(imag_energy, txt_energy, curr, max);
                break;
        }
    }

    /// <summary>
    /// A maximum of zero shows an empty bar.
    /// </summary>
    void SetValue(Image bar, Text txt, int curr, int max)
    {
        // For example, curr 30 with max 120 gives a fill of 0.25 and the text "30/120". The float
        // cast keeps integer division from giving 0 for any partial bar.
        bar.fillAmount = max > 0 ? (float)curr / max : 0f;
        txt.text = string.Format("{0}/{1}", curr, max);
    }

    public override void Free()
    {
        if (fightAttr != null)
        {
            fightAttr.CombatAttrChangeDelegate -= OnAttrChange;
            fightAttr = null;
        }
    }
}
