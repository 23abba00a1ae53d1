using UnityEngine;
using ComponentEngine;

/// <summary>
/// Watches a unit lying on the ground (a gold bag, a rune, the boss's mark) and fires its trigger
/// once the player comes within radius of it, outside battle.
/// </summary>
public class TriggerState : MonoBehaviour
{
    private DomeUnitCore unit;
    private ITrigger trigger;
    private float fRadius;

    public void SetTrigger(DomeUnitCore unit, ITrigger trigger, float radius)
    {
        this.unit = unit;
        this.trigger = trigger;
        fRadius = radius;
    }

    void Update()
    {
        if (trigger == null || trigger.hadTrigger)
        {
            return;
        }
        if (PlayerManager.currPlayerUnit == null || PlayerManager.currPlayerUnit.IsDead)
        {
            return;
        }
        if (MySceneManager.sceneCore == null || MySceneManager.sceneCore.isInBattle)
        {
            return;
        }
        Vector3 way = PlayerManager.currPlayerPos.CurrPosition - transform.position;
        way.y = 0;
        if (way.sqrMagnitude > fRadius * fRadius)
        {
            return;
        }
        trigger.OnTrigger(unit);
    }
}
