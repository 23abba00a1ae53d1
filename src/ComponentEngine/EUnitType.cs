namespace ComponentEngine
{
    /// <summary>
    /// 单位大类. EUT_NONE (0) stands for "any type" where a filter takes one.
    /// </summary>
    public enum EUnitType
    {
        EUT_NONE = 0,
        EPlayer,            //玩家
        EVirtualPlayer,     //虚拟玩家
        EMonster,           //怪物
        EPet,               //宠物
        ECollection,        //采集物,陷阱,宝箱
        EMechansiam,        //机关
        ESafeZone,          //安全区
        EStatue,            //雕像
        ETower,             //塔
    }
}
