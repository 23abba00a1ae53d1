namespace ComponentEngine
{
    /// <summary>
    /// 采集物类型, the small type of an ECollection unit that lies on the ground. Unit small types
    /// share one numbering, which picks the unit's flag on the map (CommonTexture.MinimapFlag):
    /// monsters 1-4, chests 5, 10 and 14, the way down 8, the tables 11 and 12; these kinds have no
    /// flag.
    /// </summary>
    public enum ECollectionType
    {
        EGoldBag = 6,       //金币袋
        ETrap = 7,          //陷阱
        EBossTrigger = 9,   //boss触发
        ERune = 13,         //符文
    }
}
