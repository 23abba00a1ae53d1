/// <summary>
/// 场景事件: an event of the scene by id. MySceneManager keeps a table of them (allSceneEvent)
/// that nothing fills or reads; the dungeon's events are its units' triggers (ITrigger).
/// </summary>
public class SceneEvent
{
}
