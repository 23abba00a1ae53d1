/// <summary>
/// Made once at start (Control.errorReporter); nothing in the game reads from it.
/// </summary>
public class ErrorReporter
{
}
