/*
 * Wraps one harvest list cell and gives setters for its icon, quality sprite and count label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHarvestPropItem : UIBaseItem
{
    RawImage rimag_icon;
    Image selected_flag;
    Image quality_flag;
    Text txt_number;
    Button btn_click;
    
    public UIHarvestPropItem(IGUI gui,Transform trans) : base(gui,trans)
    {
        rimag_icon = GameTools.GetComponent<RawImage>(trans, UI_NAME.RImg_icon);
        quality_flag = GameTools.GetComponent<Image>(trans, UI_NAME.Img_quality_flag);
        selected_flag = GameTools.GetComponent<Image>(trans, UI_NAME.Img_selected_flag);
        txt_number = GameTools.GetComponent<Text>(trans, UI_NAME.Txt_number);
        btn_click = GameTools.GetComponent<Button>(trans,UI_NAME.Btn_click);
        // Cells start unselected.
        selected_flag.enabled = false;
    }

    public void SetQualityIcon(Sprite sprite)
    {
        quality_flag.sprite = sprite;
    }

    public void SetIcon(Texture2D tex)
    {
        rimag_icon.texture = tex;
    }

    public void SetNumber(int value)
    {
        txt_number.text = value.ToString();
    }
}
