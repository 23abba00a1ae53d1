namespace ComponentEngine
{
    /// <summary>
    /// An attribute of unit changed: curr is its new value and max its ceiling (for iCurrHp the
    /// max HP, for iCurEnergy the max energy, otherwise the value itself).
    /// </summary>
    public delegate void UnitCombatAttrChangeDelegate(DomeUnitCore unit, EnumAttrType type, int curr, int max);
}
