using UnityEngine;
using ComponentEngine;

/// <summary>
/// 符文: a rune lying on the ground; the player picks it up by coming near and it counts for this
/// run (TempRecord).
/// </summary>
public class RuneTrigger : ITrigger
{
    public Rune rune;

    public RuneTrigger(Rune rune)
        : base(ETriggerType.ERune)
    {
        this.rune = rune;
    }

    public override void OnTrigger(DomeUnitCore unit)
    {
        if (hadTrigger)
        {
            return;
        }
        hadTrigger = true;
        TempRecord.AddRune(rune.iId);
        Control.mainGUI.AppendUnitPromptMsg(PlayerManager.currPlayerUnit, new NormalPromptMsg(string.Format(S._("获得{0}"), rune.strName), Color.green, false));
        TakeAway(unit);
    }
}
