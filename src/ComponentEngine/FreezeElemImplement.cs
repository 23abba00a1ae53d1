namespace ComponentEngine
{
    /// <summary>
    /// 冰冻效果: the unit can neither move nor attack (FreezeAffair), and its pose stays still until
    /// the effect ends.
    /// </summary>
    public sealed class FreezeElemImplement : TimedAffairElemImplement
    {
        public FreezeElemImplement(uint begin_frameo, DomeUnitCore unit, FreezeElem elem)
            : base(begin_frameo, unit, elem, elem.time, elem.respect_group, elem.squeeze_group, elem._tex_id)
        {
        }

        protected override AffairBase NewAffair()
        {
            return new FreezeAffair();
        }

        public override void start()
        {
            base.start();
            // The pose is held where it is; finish lets the unit go back to idle.
            unit.Action.FreezeAnimation();
        }

        public override void finish()
        {
            if (unit.Action != null && unit.Action.current_status == ActorStatus.Free)
            {
                unit.Action.PlayIdle(true);
            }
        }
    }
}
