namespace ComponentEngine
{
    /// <summary>
    /// The game's recovery formula: how much of attr (iCurrHp or iCurEnergy) unit gets back per
    /// second.
    /// </summary>
    public delegate int CalcRecovery(CombatPartComponent unit, EnumAttrType attr);
}
