namespace ComponentEngine.Framework
{
    /// <summary>
    /// Base of every item the player can hold (Props derives from it); it carries no data of its
    /// own.
    /// </summary>
    public class BaseItem
    {
    }
}
