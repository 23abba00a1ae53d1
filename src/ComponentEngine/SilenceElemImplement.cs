namespace ComponentEngine
{
    /// <summary>
    /// 沉默效果: the unit cannot attack (SilenceAffair) but can still move.
    /// </summary>
    public sealed class SilenceElemImplement : TimedAffairElemImplement
    {
        public SilenceElemImplement(uint begin_frameo, DomeUnitCore unit, SilenceElem elem)
            : base(begin_frameo, unit, elem, elem.time, elem.respect_group, elem.squeeze_group, elem._tex_id)
        {
        }

        protected override AffairBase NewAffair()
        {
            return new SilenceAffair();
        }
    }
}
