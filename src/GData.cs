/// <summary>
/// Event ids shared by the screens.
/// </summary>
public class GData
{
    /// <summary>
    /// Closes the screen that raises it (a press outside its frame); screens handle it as event 0.
    /// </summary>
    public const int EVENT_CLOSE_GUI = 0;
}
