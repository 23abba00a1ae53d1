namespace ComponentEngine
{
    /// <summary>
    /// What an action or affair is (base_type, one bit of ActionEnum or AffairEnum) and which
    /// kinds it waits for (respect_*) or cuts short (squeeze_*).
    /// </summary>
    public struct YarnMeta
    {
        public uint base_type;
        public uint respect_affairs;
        public uint respect_actions;
        public uint squeeze_actions;
        public uint squeeze_affairs;
    }
}
