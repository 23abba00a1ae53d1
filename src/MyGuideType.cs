/// <summary>
/// 引导步骤类型: the number before '@' in a guide's steps.
/// </summary>
public enum MyGuideType : byte
{
    EOpenUI = 1,
}
