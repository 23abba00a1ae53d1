namespace ComponentEngine
{
	using UnityEngine;

    /// <summary>
    /// Action kinds are single bits so they can be ORed into the respect and squeeze masks of
    /// YarnMeta.
    /// </summary>
    public class ActionEnum
    {
        /// <summary>
        /// 移动
        /// </summary>
        public static uint kActionMove                              = (uint)1;

        /// <summary>
        /// 出发
        /// </summary>
        public static uint kActionTravel                            = (uint)1 << 1;

        /// <summary>
        /// 战斗
        /// </summary>
        public static uint kActionCombat                            = (uint)1 << 2;

        /// <summary>
        /// 敏捷战斗
        /// </summary>
        public static uint kActionAgileCombat                       = (uint)1 << 3;
        
        /// <summary>
        /// 聊天
        /// </summary>
        public static uint kActionChat                              = (uint)1 << 4;

        /// <summary>
        /// 跳
        /// </summary>
        public static uint kActionJump                              = (uint)1 << 5;

        /// <summary>
        /// 锁定面朝方向
        /// </summary>
        public static uint kActionWeakFixedShift                    = (uint)1 << 6;

        /// <summary>
        /// 战斗等待
        /// </summary>
        public static uint kActionCombatStandby                     = (uint)1 << 7;
    }

    /// <summary>
    /// Base for unit actions run on logic frames: Start when pushed, Squeeze when interrupted,
    /// Finish when it ends. Subclasses fill metainfo in their constructors.
    /// </summary>
    public class ActionBase
	{
        /// <summary>
        /// base_type names this action's kind; respect_affairs, respect_actions and squeeze_actions
        /// are bit masks from AffairEnum and ActionEnum.
        /// </summary>
        public YarnMeta metainfo;

        public int iRefid;                          // 标识

        public DomeUnitCore actor;                  // 施事

        public uint iEndFrameno;                    // 终止逻辑帧号

        public uint iBeginFrameno;                  // 起始逻辑帧号

        /// <summary>
        /// beings of 'disjointed-plot'
        /// </summary>
        public uint iExpectedFrameno;               // 预期终止逻辑帧号

        /// <summary>
        /// Frame numbers are logic-frame counts, not seconds.
        /// </summary>
        public int expectedForkid;                  // 检查终止ID,白雾帧用

        public int updatingForkid;                  // 已检查终止ID,伽因帧用

		public ActionBase()
		{
		}
      
        /// <summary>
        /// after time-flow is pushed
        /// </summary>
        /// <param name="scene">Scene.</param>
        /// <param name="now">Now.</param>
        public virtual void Start(DomeSceneCore scene, uint now)
		{
		}

        /// <summary>
        /// after time-flow is popped, or next time-flow is pushing
        /// </summary>
        /// <param name="scene">Scene.</param>
        /// <param name="now">Now.</param>
        public virtual void Squeeze(DomeSceneCore scene, uint now, bool delayed)
        {

        }

        /// <summary>
        /// after last time-flow is popping or this time-flow is ending
        /// </summary>
        /// <param name="scene">Scene.</param>
        /// <param name="now">Now.</param>
        public virtual void Finish(DomeSceneCore scene, uint now, bool delayed)
        {
        }
	}
}
