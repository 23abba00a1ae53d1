/// <summary>
/// Which way a battle prompt drifts from the unit: up, or to the left or right of it.
/// </summary>
public enum EDriections
{
    ETop,
    ELeft,
    ERight,
}
