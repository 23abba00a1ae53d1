namespace ComponentEngine
{
    /// <summary>
    /// Asks for an effect or sound bundle for VisualManager, and hands it the bundle's main asset
    /// (null when it cannot be had).
    /// </summary>
    public class VisualAssetEvent : IAssetEvent
    {
        private string dir;

        public VisualAssetEvent(string assetName, string dir)
            : base(assetName)
        {
            this.dir = dir;
        }

        public override bool OnAssetLoad(Asset asset)
        {
            VisualManager.Instance.OnAssetLoad(dir, AssetName, asset.main_asset);
            return true;
        }

        public override void OnAssetLoadFailed(string error)
        {
            VisualManager.Instance.OnAssetLoad(dir, AssetName, null);
        }
    }
}
