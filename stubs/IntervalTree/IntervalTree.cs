// Stand-in for the IntervalTree<TKey, TValue> of the C# IntervalTree library the engine was
// built with (no NuGet package serves it). Entries are kept in a list sorted by start; a query
// walks them from the latest start back, so an owner's most recent entry is met first, and
// entries with equal starts come newest first. Results are copied, so the tree may be changed
// while they are walked.
using System;
using System.Collections.Generic;

public class IntervalTree<TKey, TValue> where TKey : IComparable<TKey>
{
    private List<KeyValuePair<Interval<TKey>, TValue>> entries = new List<KeyValuePair<Interval<TKey>, TValue>>();

    public IntervalTree()
    {
    }

    public void Add(TKey start, TKey end, TValue value)
    {
        // After every entry that starts at or before start, so equal starts keep their order.
        int index = entries.Count;
        while (index > 0 && entries[index - 1].Key.Start.CompareTo(start) > 0)
            --index;
        entries.Insert(index, new KeyValuePair<Interval<TKey>, TValue>(new Interval<TKey>(start, end), value));
    }

    /// <summary>
    /// Removes the most recently added entry with the same start and end; false when none.
    /// </summary>
    public bool Delete(Interval<TKey> interval)
    {
        for (int i = entries.Count - 1; i >= 0; --i)
        {
            Interval<TKey> key = entries[i].Key;
            if (key.Start.CompareTo(interval.Start) == 0 && key.End.CompareTo(interval.End) == 0)
            {
                entries.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every entry sharing a point with interval (both ends included), latest start first.
    /// </summary>
    public IEnumerable<KeyValuePair<Interval<TKey>, TValue>> GetIntervalsOverlappingWith(Interval<TKey> interval)
    {
        List<KeyValuePair<Interval<TKey>, TValue>> result = new List<KeyValuePair<Interval<TKey>, TValue>>();
        for (int i = entries.Count - 1; i >= 0; --i)
        {
            if (entries[i].Key.Overlaps(interval))
                result.Add(entries[i]);
        }
        return result;
    }
}
