using ComponentEngine;

/// <summary>
/// boss触发: the mark on the ground before the boss of a layer. The boss (boss) lies frozen until
/// the player comes near; then it gets up and the battle with it begins. It is saved as the
/// collection it is (small type ECollectionType.EBossTrigger).
/// </summary>
public class BossBornTrigger : ColliectionTrigger
{
    public static DomeUnitCore boss;

    public BossBornTrigger(int propsId, int count, string model)
        : base(propsId, count, model)
    {
    }

    public override void OnTrigger(DomeUnitCore unit)
    {
        if (hadTrigger)
        {
            return;
        }
        hadTrigger = true;
        TakeAway(unit);
        if (boss == null || boss.IsDead)
        {
            return;
        }
        // It gets up (qishen); a boss without that clip just stands.
        if (!boss.Action.PlaySpecifiedAnimation("qishen", -1, true))
        {
            boss.StandBy();
        }
        Control.mySceneManager.EnterBattle();
        Control.mainGUI.OpenFightInfo(boss);
    }
}
