using ComponentEngine;

/// <summary>
/// 采集物: something lying on the ground (a gold bag) that gives iCount of the prop iPropsId when
/// the player comes near, and goes. strModel is its model, saved with it.
/// </summary>
public class ColliectionTrigger : ITrigger
{
    public int iPropsId;
    public int iCount;
    public string strModel;

    public ColliectionTrigger(int propsId, int count, string model)
        : base(ETriggerType.EColliection)
    {
        iPropsId = propsId;
        iCount = count;
        strModel = model;
    }

    public override void OnTrigger(DomeUnitCore unit)
    {
        if (hadTrigger)
        {
            return;
        }
        hadTrigger = true;
        if (iPropsId >= 0 && iCount > 0)
        {
            PropsManager.HandleGetProps(iPropsId, iCount, true, S._("拾取"));
        }
        TakeAway(unit);
    }
}
