namespace ComponentEngine
{
    /// <summary>
    /// 单位状态表现: the effects a unit shows on its state changes; setting one replaces the
    /// effect the unit was spawned with.
    /// </summary>
    public class UnitStatus
    {
        private DomeUnitCore unit;

        public UnitStatus(DomeUnitCore unit)
        {
            this.unit = unit;
        }

        /// <summary>
        /// The effect of the unit's ordinary death.
        /// </summary>
        public void SetDeathVisual(VisualEffect visual)
        {
            unit.normalDeathVisual = visual;
        }

        /// <summary>
        /// The effect of the unit being hit.
        /// </summary>
        public void SetDamageVisual(VisualEffect visual)
        {
            unit.hitVisual = visual;
        }
    }
}
