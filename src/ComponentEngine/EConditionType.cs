namespace ComponentEngine
{
    /// <summary>
    /// 副本条件, numbered as the dungeon tables give them (1 clear, 2 HP above, ..., 9 skill). A
    /// fail condition has the same type plus 100.
    /// </summary>
    public enum EConditionType
    {
        EFinishFuben = 1,       //通关场景
        EHpMoreThan = 2,        //HP大于%
        EUseSkill = 9,          //释放技能
        EFinishEscort = 11,     //护送完成
        EHurtTimeLessThan = 12, //受伤次数小于
    }
}
