/// <summary>
/// Hook a town building uses to show or hide its entry on the main screen. The parameters are
/// { (int)EUIEventID, bool show }.
/// </summary>
public class BuildTrigger
{
    public delegate void OnBuildTrigger(object[] parms);

    public static OnBuildTrigger buildTrigger;
}
