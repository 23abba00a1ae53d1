namespace ComponentEngine
{
    /// <summary>
    /// 动作名称: the clip names (lower case, as ActionComponent keys them) units stand and move with.
    /// </summary>
    public static class AnimationName
    {
        /// <summary>
        /// daiji1 out of battle and for monsters, zhandoudaiji for others in battle; zqdj on a
        /// mount, cbdj with wings.
        /// </summary>
        public static string IDLE(bool peace, bool mount, bool wing, bool monster)
        {
            if (mount)
                return "zqdj";          //坐骑待机
            if (wing)
                return "cbdj";          //翅膀待机
            if (peace || monster)
                return "daiji1";        //待机
            return "zhandoudaiji";      //战斗待机
        }

        /// <summary>
        /// paobu1 (a run); out of battle units other than players walk (xingzou). zqpb on a mount,
        /// cbpb with wings.
        /// </summary>
        public static string MOVE(bool peace, bool mount, bool wing, bool isPlayerTag)
        {
            if (mount)
                return "zqpb";          //坐骑跑步
            if (wing)
                return "cbpb";          //翅膀跑步
            if (peace && !isPlayerTag)
                return "xingzou";       //行走
            return "paobu1";            //跑步
        }

        /// <summary>
        /// The mounted form of a clip: zq before its name (gongji1 becomes zqgongji1).
        /// </summary>
        public static string MOUNT_ANIMATION_NAME(string name)
        {
            return string.Format("zq{0}", name);
        }
    }
}
