namespace ComponentEngine
{
    /// <summary>
    /// An animation started with ActionComponent.PlaySpecifiedAnimation has finished.
    /// </summary>
    public delegate void PlaySpecifiedAnimationEndDelegate();
}
