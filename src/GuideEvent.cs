/// <summary>
/// What a guide step reports: ENone keeps it running, EFinish moves to the next step.
/// </summary>
public enum GuideEvent
{
    ENone,
    EFinish,
}
