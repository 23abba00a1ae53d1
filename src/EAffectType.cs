/// <summary>
/// 影响方式: EAdd adds the value to the attribute, EMultiply raises it by value per mille.
/// </summary>
public enum EAffectType
{
    EAdd = 0,
    EMultiply = 1,
}
