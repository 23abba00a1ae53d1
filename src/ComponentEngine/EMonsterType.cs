namespace ComponentEngine
{
    /// <summary>
    /// 怪物类型, the monster's small type as a byte. Small type 1 always takes knockback, and 3
    /// and up are bosses (no health bar, nearest-boss tracking).
    /// </summary>
    public enum EMonsterType : byte
    {
        ENormal = 0,    //普通
        EElite = 1,     //精英
        EBoss = 3,      //boss
    }
}
