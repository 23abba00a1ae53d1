namespace ComponentEngine
{
    /// <summary>
    /// GUI hook: exponential ease-out from b by c over d, at time t.
    /// </summary>
    public delegate float TweenExpoEaseOut(float t, float b, float c, float d);
}
