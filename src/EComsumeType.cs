/// <summary>
/// 消耗类型: the value is also the template id of the currency prop and the index into
/// CommonTexture.EconomicIcon (0 RMB, 1 diamond, 2 gold, 3 experience).
/// </summary>
public enum EComsumeType
{
    ERMB = 0,
    EDiamond = 1,
    EGold = 2,
    EExp = 3,
}
