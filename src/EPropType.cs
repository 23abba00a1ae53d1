/// <summary>
/// 物品大类: the values are stored in the props table and the record, and Props sorts by them.
/// </summary>
public enum EPropType
{
    Equipment = 0,  //装备
    EEnchant = 1,   //附魔材料
    ESundries = 2,  //杂物(药水、卷轴等，可放进副本快捷栏)
    EOther = 3,     //其它(货币等)
}
