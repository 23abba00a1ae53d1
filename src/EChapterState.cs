/// <summary>
/// 关卡状态: kept in the record per chapter ((chapterId &lt;&lt; 32) + mode).
/// </summary>
public enum EChapterState
{
    EClose = 0,     //未开启
    EOpen = 1,      //已开启
    EFinish = 2,    //已通关
}
