/// <summary>
/// Runs once when a camera step starts.
/// </summary>
public delegate void OnCameraStepStart();
