/// <summary>
/// 关卡层: one layer of a chapter (a row of ti_zhangjie.dat), with its scene layout, music and
/// camera.
/// </summary>
public class LayerDetails
{
    /// <summary>Special layout id, or -1 for a random one.</summary>
    public int iLayoutId;
    /// <summary>The layer's number in its chapter (11 is the boss layer).</summary>
    public int iLayerIndex;
    /// <summary>Id of the layer for statistics and guides (DomeSceneCore.iBaseId).</summary>
    public int iLayerId;
    /// <summary>'|'-separated tracks, each "name[:loops]".</summary>
    public string strMusic;
    public string strName;
    public float fCameraAngleX;
    public float fCameraAngleY;
    public float fCameraDis;
    public float fCameraHeight;
}
