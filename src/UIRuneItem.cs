/*
 * Shows a rune as a background, an icon and an "X n" count. Both textures are loaded by name at
 * 60x60, and the names are kept so Free can release both icons before the base Free runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRuneItem : UIBaseItem
{

	private RawImage rimg_bg,rimg_icon;
	private Text number;

	private string strBg,strIcon;

	public UIRuneItem(Transform trans):base(null,trans){
		rimg_bg = GameTools.GetComponent<RawImage>(trans, "RImg_bg");
		rimg_icon = GameTools.GetComponent<RawImage>(trans, "RImg_active_bg");
		number = GameTools.GetComponent<Text>(trans, "Txt_number");
	}

	public void Modify(string bg,string icon,int value){

        strBg = bg;
        strIcon = icon;

		rimg_bg.texture = Resource.GetIcon(strBg,60,60);
		rimg_icon.texture = Resource.GetIcon(strIcon,60,60);
		number.text = string.Format("X {0}",value);
		// A count of 0 still shows "X 0", but with the icon hidden.
		rimg_icon.enabled = value > 0;
	}
	public override void Free ()
	{
		Resource.FreeIcon(strBg);
		Resource.FreeIcon(strIcon);
		base.Free ();
	}

}
