namespace ComponentEngine
{
    /// <summary>
    /// 护盾类型: how a ShieldElem's formula is read. ERate takes that many thousandths off each
    /// hit; EAbsorb soaks up hits until that much damage has been taken.
    /// </summary>
    public enum ShieldType
    {
        ERate,      //按比例减伤
        EAbsorb,    //吸收伤害
    }
}
