namespace ComponentEngine
{
    /// <summary>
    /// The unit has started its move animation.
    /// </summary>
    public delegate void PlayMoveDelegate();
}
