/// <summary>
/// The screen an OpenUIGuideStep opens. The values are the screens' GUIDef ids, so closing that
/// screen (ECloseGUI with its id) finishes the step.
/// </summary>
public enum EGUIImageTemplate
{
    GuideIcon = GUIDef.GUI_GuildGUI,        //GuideGUI
    MoveGuide = GUIDef.GUI_TouchMoveGUI,    //TouchMoveGUI
}
