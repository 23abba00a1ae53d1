/// <summary>
/// Called by a screen after it has closed, so its opener can act on what was done there.
/// </summary>
public delegate void OnUIClose();
