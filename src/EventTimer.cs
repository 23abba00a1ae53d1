using UnityEngine;

/// <summary>
/// A timed event EventTimerManager runs: it starts when added and ends once its time has passed,
/// counted in real time (not slowed by Time.timeScale) when realTime is set.
/// </summary>
public abstract class EventTimer
{
    protected float fTime;
    protected bool isRealTime;
    private float fStartTime;

    protected EventTimer(float time, bool realTime)
    {
        fTime = time;
        isRealTime = realTime;
    }

    float Now
    {
        get { return isRealTime ? Time.realtimeSinceStartup : Time.time; }
    }

    public void Begin()
    {
        fStartTime = Now;
        OnStart();
    }

    public bool IsDone
    {
        get { return Now - fStartTime >= fTime; }
    }

    protected abstract void OnStart();

    /// <summary>
    /// The time has passed, or (cancel) the scene is freed first.
    /// </summary>
    public abstract void OnEnd(bool cancel);
}
