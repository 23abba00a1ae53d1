using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the timed events of the scene; freeing the scene cancels those still waiting.
/// </summary>
public class EventTimerManager : MonoBehaviour
{
    private List<EventTimer> timers = new List<EventTimer>();

    public void Add(EventTimer timer)
    {
        timer.Begin();
        timers.Add(timer);
    }

    public void Clear()
    {
        List<EventTimer> list = new List<EventTimer>(timers);
        timers.Clear();
        foreach (EventTimer t in list)
        {
            t.OnEnd(true);
        }
    }

    void Update()
    {
        for (int i = timers.Count - 1; i >= 0; i--)
        {
            if (i < timers.Count && timers[i].IsDone)
            {
                EventTimer t = timers[i];
                timers.RemoveAt(i);
                t.OnEnd(false);
            }
        }
    }
}
