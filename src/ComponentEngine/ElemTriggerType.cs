namespace ComponentEngine
{
    /// <summary>
    /// 效果元素触发条件: the moments CombatPartComponent.CheckPassivityElem passes to the passive
    /// elems of a unit.
    /// </summary>
    public enum ElemTriggerType
    {
        EAttack,    //攻击命中
        ECrit,      //暴击
        EDodge,     //闪避
        EHurt,      //受到伤害
    }
}
