/// <summary>
/// 引导条件: one condition of a guide ("type#p1,p2"), checked by MyGuide.MeetTheConditions.
/// </summary>
public class MyGuideCondition
{
    public MyGuide.ECondition Type;
    public string[] parms;
}
