namespace ComponentEngine
{
    /// <summary>
    /// 动作触发方式: how an action of a skill follows the one before it. Auto and Click wait for the
    /// next attack input (Click within click_valid_time); OnTime follows by itself as soon as the
    /// action before it ends.
    /// </summary>
    public enum ActionTriggerMode
    {
        Auto,   //自动
        Click,  //再次点击
        OnTime, //到时触发
    }
}
