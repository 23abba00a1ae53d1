/// <summary>
/// 陷阱: a trap on the way. It does not wait to be reached: its own AI attacks whoever comes near
/// (MilitaryBornSync starts it). The ground stays walkable.
/// </summary>
public class TrapTrigger : ITrigger
{
    public Trap trap;

    public TrapTrigger(Trap trap)
        : base(ETriggerType.ETrap)
    {
        this.trap = trap;
    }
}
