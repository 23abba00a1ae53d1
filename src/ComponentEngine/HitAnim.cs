namespace ComponentEngine
{
    /// <summary>
    /// 受击表现: the reaction a hit plays on the unit it lands on.
    /// </summary>
    public enum HitAnim
    {
        None,   //无
        Fly,    //击飞/倒地
        Stiff,  //受击/硬直
        Anim,   //自选动作
    }
}
