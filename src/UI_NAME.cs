/// <summary>
/// Names of the child objects that the screen items look up in their layouts.
/// </summary>
public class UI_NAME
{
    /// <summary>
    /// Each value is the same text as its constant's name. The child objects are looked up by this
    /// text, so renaming a child in a layout means changing the value here to match.
    /// </summary>
    public const string Btn_cancel = "Btn_cancel";
    public const string Btn_click = "Btn_click";
    public const string Btn_fanhui = "Btn_fanhui";
    public const string Btn_shouhuo = "Btn_shouhuo";
    public const string Btn_tujian = "Btn_tujian";
    public const string Elem_List = "Elem_List";
    public const string Equip_Props = "Equip_Props";
    public const string FightInfo = "FightInfo";
    public const string Img_quality_flag = "Img_quality_flag";
    public const string Img_selected_flag = "Img_selected_flag";
    public const string Img_xiaoditu = "Img_xiaoditu";
    public const string MiniMap = "MiniMap";
    public const string Mission_Module = "Mission_Module";
    public const string MonsterInfo = "MonsterInfo";
    public const string Props_List = "Props_List";
    public const string Props_module = "Props_module";
    public const string RImg_icon = "RImg_icon";
    public const string Rune_List = "Rune_List";
    public const string Special_skill = "Special_skill";
    public const string Tg_gjl_renwusuohui = "Tg_gjl_renwusuohui";
    public const string Tg_gjl_zankai = "Tg_gjl_zankai";
    public const string Txt_dengjishuzhi = "Txt_dengjishuzhi";
    public const string Txt_dengjizengjia = "Txt_dengjizengjia";
    public const string Txt_fuwen = "Txt_fuwen";
    public const string Txt_huangjinshuzhi = "Txt_huangjinshuzhi";
    public const string Txt_huangjinzengjia = "Txt_huangjinzengjia";
    public const string Txt_huichengmiaoshu = "Txt_huichengmiaoshu";
    public const string Txt_jingyanshuzhi = "Txt_jingyanshuzhi";
    public const string Txt_jingyanzengjia = "Txt_jingyanzengjia";
    public const string Txt_juese = "Txt_juese";
    public const string Txt_number = "Txt_number";
    public const string Txt_renwu = "Txt_renwu";
    public const string Txt_xaoiditumingcheng = "Txt_xaoiditumingcheng";
    public const string Txt_zhanlipin = "Txt_zhanlipin";
}
