/// <summary>
/// Opens the relive screen a while after the player died.
/// </summary>
public class OpenReliveGUITimer : EventTimer
{
    public OpenReliveGUITimer(float delay, bool realTime) : base(delay, realTime)
    {
    }

    protected override void OnStart()
    {
        Debuger.Log("OpenReliveGUITimer " + fTime);
    }

    public override void OnEnd(bool cancel)
    {
        if (!cancel)
        {
            Control.guiManager.OpenGUI(new ReliveGUI());
        }
    }
}
