/// <summary>
/// 资源生命周期: which group a loaded bundle is kept in. ENormal bundles belong to the scene and are
/// freed when it ends (AssetManager.FreeAssetLoad); ECommon ones are shared by every scene and
/// EPersonal ones are the player's own, and both stay.
/// </summary>
public enum EAssetType
{
    ENormal,    //场景
    ECommon,    //公共
    EPersonal,  //个人
}
