namespace ComponentEngine
{
    /// <summary>
    /// 发射原点规则: where an emitter stands, and whether it moves with what it stands on.
    /// </summary>
    public enum EmitOriginRule
    {
        BaseOnSelf_Follow,      //基于玩家自身(跟随)
        BaseOnSelf_Static,      //基于玩家自身(静止)
        BaseOnTarget_Follow,    //基于校准目标(跟随)
        BaseOnTarget_Static,    //基于校准目标(静止)
    }
}
