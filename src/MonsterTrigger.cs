using ComponentEngine;

/// <summary>
/// 怪物: a monster of the table (iMonsterId) standing in the way. Stepping next to it starts the
/// battle with it, unless monsters have been frozen out of noticing (SceneLayout.showMark).
/// </summary>
public class MonsterTrigger : ITrigger
{
    public int iMonsterId;

    public MonsterTrigger(int monsterId)
        : base(ETriggerType.EMonster)
    {
        iMonsterId = monsterId;
    }

    public override void OnTrigger(DomeUnitCore unit)
    {
        if (!SceneLayout.showMark || unit == null || unit.IsDead)
        {
            return;
        }
        Control.mySceneManager.EnterBattle();
        Control.mainGUI.OpenFightInfo(unit);
    }
}
