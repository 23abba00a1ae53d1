namespace ComponentEngine
{
    /// <summary>
    /// 束缚效果: the unit cannot move (EnchainAffair) but can still attack.
    /// </summary>
    public sealed class EnchainElemImplement : TimedAffairElemImplement
    {
        public EnchainElemImplement(uint begin_frameo, DomeUnitCore unit, EnchainElem elem)
            : base(begin_frameo, unit, elem, elem.time, elem.respect_group, elem.squeeze_group, elem._tex_id)
        {
        }

        protected override AffairBase NewAffair()
        {
            return new EnchainAffair();
        }
    }
}
