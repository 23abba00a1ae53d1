namespace ComponentEngine
{
    /// <summary>
    /// Asset hook: queues the bundle asset_req names from target_dir; asset_req hears when it has loaded or failed.
    /// </summary>
    public delegate bool LoadAsset(IAssetEvent asset_req, string target_dir);
}
