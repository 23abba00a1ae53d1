namespace ComponentEngine
{
    /// <summary>
    /// 场景类型
    /// </summary>
    public enum ESceneType
    {
        /// <summary>
        /// Values run from 0 to 8 in this order; inserting a member shifts every member after it.
        /// </summary>
        EScene,             //主城
        EWild,              //野外
        ECheckpoint,        //关卡
        ETeamFuben,         //组队副本
        ETrial,             //试炼
        EPrerogativeFuben,  //特权副本
        EQiYuFuBen,         //奇遇副本
        EDiChengFuBen,      //地城副本
        EZuoQiFuBen,        //坐骑副本
    }
}
