/// <summary>
/// Groups the resource keys for UI sound effects and the login music as strings. Every entry except
/// the login music is a compile-time constant, so callers embed its value.
/// </summary>
public static class CommonSound
{
    public const string UI_BUTTON = "ui/yx_anniu";
    public const string UI_SUCCESSED0 = "ui/sg_yx_shengji";
    public const string UI_TUOZHUAI = "ui/yx_tuozhuai";
    public const string UI_SHENMI_SHANGDIAN = "ui/yx_jiemian";
    public const string UI_GET_GOLD = "ui/yz_huobi";
    public const string UI_GET_PROP = "ui/yx_huode";
     public const string UI_CLEARANCE = "ui/tongguan";
    public const string UI_HUICHENG = "ui/yx_huicheng";
    public const string UI_STEP = "yx_jiaobusheng";
    public static string UI_LOGIN_MUSIC = "msc_main3_56kb_42s";
}
