/// <summary>
/// 资源请求: one bundle asked of AssetManager.LoadAsset. AssetManager sets FullPath (the folder plus
/// AssetName) when it queues the request, and LoacationDir and FullPath from its cache when the
/// bundle was loaded before; the request then hears OnAssetLoad with the loaded asset, or
/// OnAssetLoadFailed with the reason. file_type is the lifetime group the bundle is kept in.
/// </summary>
public abstract class IAssetEvent
{
    public string AssetName;
    public string LoacationDir;
    public string FullPath;
    public EAssetType file_type = EAssetType.ENormal;

    public IAssetEvent(string assetName)
    {
        AssetName = assetName;
    }

    public abstract bool OnAssetLoad(Asset asset);

    public abstract void OnAssetLoadFailed(string error);
}
