using System;
using System.Collections.Generic;

/// <summary>
/// Splits a list of objects into groups by their exact runtime types. The list is held as given,
/// not copied.
/// </summary>
internal sealed class TypeSequenceGrouper
{
    private readonly List<object> _items;

    public TypeSequenceGrouper(List<object> items)
    {
        _items = items;
    }

    /// <summary>
    /// Collects runs of items whose types follow one of the given type patterns, trying the patterns in order at each position
    /// </summary>
    public List<List<object>> GroupConsecutiveTypes(List<List<Type>> patterns)
    {
        if (_items.Count == 0)
            return new List<List<object>>();

        var groups = new List<List<object>>();
        for (var index = 0; index < _items.Count; index++)
        {
            foreach (var pattern in patterns)
            {
                // A pattern longer than the items left from this position is skipped.
                if (index + pattern.Count > _items.Count)
                    continue;

                var isMatch = true;
                var group = new List<object>();
                for (var offset = 0; offset < pattern.Count; offset++)
                {
                    // Types must match exactly, so a subclass does not match its base type.
                    if (_items[index + offset].GetType() != pattern[offset])
                    {
                        isMatch = false;
                        break;
                    }
                    group.Add(_items[index + offset]);
                }

                if (isMatch)
                {
                    groups.Add(group);
                    // Matched items are skipped over, and an item that starts no match is dropped.
                    // Example: items [A,B,A] with the pattern [A,B] give [[A,B]], and the final A
                    // is lost.
                    index += pattern.Count - 1;
                    break;
                }
            }
        }
        return groups;
    }

    /// <summary>
    /// Puts every item of one of the given types into its own group and keeps the items in between together
    /// </summary>
    public List<List<object>> GroupByTypeSet(IList<Type> types)
    {
        var groups = new List<List<object>>();
        var pending = new List<object>();
        foreach (var item in _items)
        {
            if (types.Contains(item.GetType()))
            {
                if (pending.Count > 0)
                {
                    // The list is copied because pending is cleared and reused for the next run.
                    groups.Add(new List<object>(pending));
                    pending.Clear();
                }
                groups.Add(new List<object> { item });
            }
            else
            {
                pending.Add(item);
            }
        }

        if (pending.Count > 0)
            groups.Add(pending);

        return groups;
    }
}
