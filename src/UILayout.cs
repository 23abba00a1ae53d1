/// <summary>
/// Events an item raises on the screen that holds it; each value is the screen's own event id.
/// </summary>
public class UILayout
{
    public enum EEvent
    {
        EOpeWholeMap = MainGUI.EVENT_MORE_MapGUI,
    }
}
