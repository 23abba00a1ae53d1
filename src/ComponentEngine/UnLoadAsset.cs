namespace ComponentEngine
{
    /// <summary>
    /// Asset hook: lets go of a loaded bundle, collecting garbage when need_gc.
    /// </summary>
    public delegate void UnLoadAsset(string asset_name, bool need_gc);
}
