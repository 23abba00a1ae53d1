/// <summary>
/// How a skill button's cooldown runs: a Manual one is not timed by the button (auto battle).
/// </summary>
public enum EColdEnum
{
    Normal = 0,
    Manual = 1,
}
