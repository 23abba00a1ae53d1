// Stand-in for the Interval<T> of the C# IntervalTree library the engine was built with (no
// NuGet package serves it). Only what ComponentEngine.YarnFabric uses: a closed interval
// [Start, End] whose bounds can be changed.
using System;

public class Interval<T> where T : IComparable<T>
{
    public T Start;
    public T End;

    public Interval(T start, T end)
    {
        Start = start;
        End = end;
    }

    /// <summary>
    /// True when the two closed intervals share at least one point.
    /// </summary>
    public bool Overlaps(Interval<T> other)
    {
        return Start.CompareTo(other.End) <= 0 && other.Start.CompareTo(End) <= 0;
    }
}
