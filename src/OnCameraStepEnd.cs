/// <summary>
/// Runs once when a camera step ends.
/// </summary>
public delegate void OnCameraStepEnd();
