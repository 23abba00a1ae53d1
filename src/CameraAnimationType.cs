/// <summary>
/// Kind of a camera step; CameraAnimationManager.MoveCamera takes it as an int.
/// </summary>
public enum CameraAnimationType
{
    CAT_BASE = 0,
    CAT_MOVE = 1,   //沿关键点移动
}
