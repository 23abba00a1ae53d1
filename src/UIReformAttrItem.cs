/*
 * One selectable attribute row. InitAttr sets the text and clears the highlight. SetSelected shows
 * the highlight and disables the button while the row is selected, so a selected row can't be
 * clicked again. Listeners added through AddOnClickListener accumulate.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIReformAttrItem : UIBaseItem{

	private Text txt_attr;
	private Image imag_selected;
	private Button btn_click;


	public UIReformAttrItem(Transform trans):base(null,trans){
		txt_attr = GameTools.GetComponent<Text>(trans, "Txt_shuxingmiaoshu");
		imag_selected = GameTools.GetComponent<Image>(trans, "Img_shuxingxuanzhong");
		btn_click = GameTools.GetComponent<Button>(trans, "Btn_click");
	}

	public void InitAttr(string attr){
		txt_attr.text = attr;
		imag_selected.enabled = false;
	}

	public void AddOnClickListener(UnityEngine.Events.UnityAction action){
		btn_click.onClick.AddListener(action);
	}

	public void SetSelected(bool ok){
		imag_selected.enabled = ok;
		btn_click.enabled = !ok;
	}
}
