using UnityEngine;

/// <summary>
/// A loaded bundle in AssetManager's cache: where it came from, the bundle and its main asset, and
/// how many requests hold it. A resident asset (is_reside) stays however few hold it.
/// </summary>
public class Asset
{
    public string asset_name;
    public string location_dir;
    public string full_path;
    public AssetBundle assset_bundle;
    public Object main_asset;
    public int reference_count = 0;
    public bool is_reside = false;
}
