namespace ComponentEngine
{
    /// <summary>
    /// 场景事件状态
    /// </summary>
    public enum EEventStatus
    {
        /// <summary>
        /// Implicit values are EActive 0 (a field's default), EDel 1 and EUnActive 2.
        /// </summary>
        EActive,    //激活
        EDel,       //删除
        EUnActive,  //未激活
    }
}
