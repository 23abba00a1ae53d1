namespace ComponentEngine.Extend
{
    /// <summary>
    /// 子弹轨道类型: how a bullet moves during its life.
    /// </summary>
    public enum PathType
    {
        MasterBased,    //跟随发射者
        Static,         //静止
        Line,           //直线/抛物线
        AutoTrack,      //自动追踪目标
    }
}
