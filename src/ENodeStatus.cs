/// <summary>
/// 路标状态: EBlank nodes can be walked through; EUnit nodes are taken by a unit that stands in the
/// way (a monster, a chest, a table, the way down).
/// </summary>
public enum ENodeStatus
{
    EBlank,     //空
    EUnit,      //有单位
}
