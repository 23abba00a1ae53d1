namespace ComponentEngine
{
    /// <summary>
    /// 子弹作用对象: whom a bullet can hit, seen from the unit that fired it.
    /// </summary>
    public enum BulletTarget
    {
        Self,   //玩家自身
        Team,   //队友(含自己)
        Enemy,  //敌人
        Mate,   //队友(除去自己)
    }
}
