/// <summary>
/// 装备小类 (Props.iSmallType of equipment): the slot in PlayerManager.Equipment. The first three
/// change the character's model.
/// </summary>
public enum EEquipmentType
{
    EWeapon = 0,    //武器
    EHeadwear = 1,  //头盔
    EClothes = 2,   //衣服
    EGloves = 3,    //护手
    EShoes = 4,     //鞋子
    EBelt = 5,      //腰带
    ENecklace = 6,  //项链
    ERing = 7,      //戒指
}
