namespace ComponentEngine
{
    /// <summary>
    /// 特效类型: why an effect is played, so VisualManager can tell skill effects (which an
    /// interrupted attack takes away) from hit and other effects.
    /// </summary>
    public enum VisualType
    {
        EAction,    //技能动作特效
        EHit,       //受击特效
        EOther,     //其他特效
    }
}
