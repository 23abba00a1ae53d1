namespace ComponentEngine
{
    /// <summary>
    /// 移动方式: EWalk walks straight to the goal, EJump puts the unit there at once, ETell only
    /// tells where the unit stands, EWaypoint travels along the nav path.
    /// </summary>
    public enum EMoveType
    {
        EWalk,      //行走
        EJump,      //跳跃
        ETell,      //位置通知
        EWaypoint,  //寻路
    }
}
