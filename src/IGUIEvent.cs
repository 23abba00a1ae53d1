/// <summary>
/// Answer of a question dialog: QuestionGUI calls ProcessOK or ProcessCancel when its buttons are
/// pressed, and then closes itself.
/// </summary>
public interface IGUIEvent
{
    void ProcessOK();
    void ProcessCancel();
}
