/// <summary>
/// Layers of the units that rays look for: Monster lies inside MySceneManager's touch mask
/// (layers 10, 14 and 18); Trigger is the layer of traps, outside it.
/// </summary>
public enum RayLayer
{
    Monster = 14,
    Trigger = 17,
}
