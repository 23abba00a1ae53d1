using ComponentEngine;

/// <summary>
/// 触发器: what a dungeon unit does when the player reaches it (SceneLayout.UpdatePlayerPos for a
/// unit in the way, TriggerState for one lying on the ground). hadTrigger is set once a trigger
/// that works only once has been used. This kind itself serves the way down to the next layer
/// (ETravel); the other kinds are its subclasses.
/// </summary>
public class ITrigger
{
    public ETriggerType Type;
    public bool hadTrigger = false;

    public ITrigger(ETriggerType type)
    {
        Type = type;
    }

    /// <summary>
    /// The player reached unit. The way down asks to go to the next layer; the question or the
    /// move follows in MySceneManager.FixedUpdate.
    /// </summary>
    public virtual void OnTrigger(DomeUnitCore unit)
    {
        if (Type == ETriggerType.ETravel)
        {
            Control.mySceneManager.gotoNextLayer = true;
        }
    }

    /// <summary>
    /// A unit picked up goes: its nodes are freed and it leaves the scene.
    /// </summary>
    protected void TakeAway(DomeUnitCore unit)
    {
        Control.mySceneManager.UnitDeath(unit);
        MySceneManager.sceneCore.RemoveUnit(unit.iRealId);
    }
}
