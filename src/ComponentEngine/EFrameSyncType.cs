namespace ComponentEngine
{
    /// <summary>
    /// 帧同步类型: what a FrameSync asks its unit to do.
    /// </summary>
    public enum EFrameSyncType
    {
        EAttack,        //攻击
        EMove,          //移动
        ETravel,        //寻路移动
        EHit,           //命中
        EHitEffect,     //受击表现
        EHitDamage,     //受击伤害
        EDeath,         //死亡
        ERole,          //场景角色列表
        EDungeonStar,   //副本星级
    }
}
