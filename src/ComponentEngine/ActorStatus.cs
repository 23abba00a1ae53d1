namespace ComponentEngine
{
    /// <summary>
    /// What a unit's ActionComponent is doing. Free is idle or moving.
    /// </summary>
    public enum ActorStatus
    {
        Free,                       //空闲
        PlayAction,                 //技能动作
        PlayDeath,                  //死亡
        PlayHit,                    //受击
        PlaySpecifiedAnimation,     //指定动画
    }
}
