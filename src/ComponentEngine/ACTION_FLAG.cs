namespace ComponentEngine
{
    /// <summary>
    /// 移动动作标志 (TravelAction.actionFlag): how a unit moves.
    /// </summary>
    public enum ACTION_FLAG : byte
    {
        BASIC = 1,      //跑步
    }
}
