namespace ComponentEngine
{
    /// <summary>
    /// 输入类型 of an InputCache.
    /// </summary>
    public enum InputType
    {
        EAttack,
        EMove,
    }
}
