namespace ComponentEngine
{
    /// <summary>
    /// Status kinds are single bits so they can be ORed into masks; respect_affairs masks are
    /// combinations of them.
    /// </summary>
    class AffairEnum
    {
        public const uint kAffairAegis              = (uint)1;
        public const uint kAffairShelter            = (uint)1 << 1;
        public const uint kAffairShock              = (uint)1 << 2;
        public const uint kAffairFixedShift         = (uint)1 << 3;
        public const uint kAffairShield             = (uint)1 << 4;
        public const uint kAffairHurtDeepen         = (uint)1 << 5;
        public const uint kAffairSlowDown           = (uint)1 << 6;
        public const uint kAffairSpeedUp            = (uint)1 << 7;
        public const uint kAffairBuff               = (uint)1 << 8;
        public const uint kAffairDebuff             = (uint)1 << 9;
        public const uint kAffairFreshman           = (uint)1 << 10;
        public const uint kAffairHurtBuff           = (uint)1 << 11;
        public const uint kAffairCureBuff           = (uint)1 << 12;
        public const uint kAffairStun               = (uint)1 << 13;
        public const uint kAffairFreeze             = (uint)1 << 14;
        public const uint kAffairEnchain            = (uint)1 << 15;
        public const uint kAffairSilence            = (uint)1 << 16;
    }

    /// <summary>
    /// Base for status effects with the same life cycle as ActionBase: Start, then Squeeze when
    /// interrupted, then Finish.
    /// </summary>
    public class AffairBase
    {
        /// <summary>
        /// squeeze_actions names the action kinds this effect interrupts.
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
        /// Frame numbers are logic-frame counts.
        /// </summary>
        public int expectedForkid;                  // 检查终止ID,白雾帧用

        public int updatingForkid;                  // 已检查终止ID,伽因帧用

        public AffairBase()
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
