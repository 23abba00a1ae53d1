/// <summary>
/// 场景数据: the data of the scene being played. MySceneManager keeps a field of it
/// (currSceneData) that nothing fills or reads; the layer's data lives in SceneLayout.
/// </summary>
public class SceneData
{
}
