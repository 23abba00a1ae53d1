/*
 * Element slot whose RawImage sits on the root object. InitAttr stores the id and icon name, loads
 * the icon at 60x60 and sets the count. Free releases the icon and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkillElemItem : UIBaseItem
{

	//属性
	private RawImage rimg_icon;
	private Text number;

	public int iElemId = 0;
	private string strIcon;

	public UISkillElemItem(Transform trans):base(null,trans){
		rimg_icon = trans.GetComponent<RawImage>();
		number = GameTools.GetComponent<Text>(trans, "Txt_number");
	}

	//数据初始化
	public void InitAttr(int id , string icon, int count = 0){

		iElemId = id;
		strIcon = icon;
		rimg_icon.texture = Resource.GetIcon(strIcon,60,60);
		ModifyCount(count);
	}

	//修改属性数量
	public void ModifyCount(int count){
		// Zero or negative hides the number, and the old text is left unchanged.
		if(count <= 0){
			number.enabled = false;
			return;
		}
	
		number.enabled = true;
		number.text = count.ToString();
	}
	public override void Free ()
	{
		Resource.FreeIcon(strIcon);

		trans.SetParent(null);
		Object.Destroy(gameObject);
	}
}
