/// <summary>
/// The screen that asked for an ad or a banner, so the device's answer can be routed back to it.
/// The values are the GUIDef ids of those screens.
/// </summary>
public enum GUIType
{
    /// <summary>Banner on the main screen.</summary>
    MAIN_UI = GUIDef.GUI_MainGUI,
    /// <summary>The main screen's free-diamond video.</summary>
    FLOP_GUI = GUIDef.GUI_MainGUI,
    /// <summary>The relive screen's video relive.</summary>
    PLAYER_PROPERTY = GUIDef.GUI_ReliveGUI,
    /// <summary>The ad screen's interstitial award.</summary>
    AD = GUIDef.GUI_AdGUI,
}
