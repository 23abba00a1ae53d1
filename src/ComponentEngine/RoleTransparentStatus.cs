namespace ComponentEngine
{
    /// <summary>
    /// Values of RoleTransparentComponent.Status. Finish is the settled, fully shown state that
    /// the shadow may be moved in; any fade in progress counts as not finished.
    /// </summary>
    public static class RoleTransparentStatus
    {
        public const int Finish = RoleTransparentComponent.STATE_EMERGE;
    }
}
