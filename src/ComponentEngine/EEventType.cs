namespace ComponentEngine
{
    /// <summary>
    /// 场景事件类型, passed to DomeSceneCore.eventTrigger.
    /// </summary>
    public enum EEventType
    {
        EBornMonster,           //召唤怪物
        EBossWarning,           //boss警告
        EFubenConditionSync,    //副本条件同步
    }
}
