using ComponentEngine;
using UnityEngine;
using UnityEngine.UI;

public class UIMonsterInfoItem : UIBaseItem
{
    private UIUnitAttrItem uiAttrItem;
    private Text txt_gold;
    private Text txt_exp;

    private RawImage iamg_photo;
    private string strIcon;

    public UIMonsterInfoItem(IGUI gui, Transform trans)
        : base(gui, trans)
    {
        this.uiAttrItem = new UIUnitAttrItem(trans, false);
        this.txt_gold = GameTools.GetComponent<Text>(trans, "Txt_jinbishuliang");
        this.txt_exp = GameTools.GetComponent<Text>(trans, "Txt_jingyanzhi");
        this.iamg_photo = GameTools.GetComponent<RawImage>(trans, "RImg_guaiuwtouxiangdikuang");
    }

    public void InitAttr(DomeUnitCore unit)
    { 
        this.uiAttrItem.InitAttr(unit.strName, unit.CombatPart);
        this.txt_exp.text = unit.iDropExp.ToString();
        this.txt_gold.text = unit.iDropGold.ToString();
        // The icon key is kept so Free can release the same icon that was loaded here; an icon
        // still held from an earlier unit is released first.
        this.Free();
        this.strIcon = unit.strIcon;
        this.iamg_photo.texture = Resource.GetIcon(this.strIcon, 60, 60, false, false);
    }

    /// <summary>
    /// Only releases when an icon is held, so calling Free before InitAttr, or again, does nothing.
    /// </summary>
    public override void Free()
    {
        if (this.strIcon != null)
        {
            Resource.FreeIcon(this.strIcon);
            this.strIcon = null;
        }
    }
}
