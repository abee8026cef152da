/*
 * Stores a pair of indexes without regard to order, with the smaller value in First: (5, 2) and
 * (2, 5) both give First 2 and Second 5. Equality and the tuple-based hash agree, so the pair
 * works as a set or dictionary key.
 */
using System;

internal readonly struct OrderedIndexPair : IEquatable<OrderedIndexPair>
{
    public readonly int First;
    public readonly int Second;

    public OrderedIndexPair(int first, int second)
    {
        if (first < second)
        {
            First = first;
            Second = second;
        }
        else
        {
            First = second;
            Second = first;
        }
    }

    public bool Equals(OrderedIndexPair other)
    {
        return First == other.First && Second == other.Second;
    }

    public override bool Equals(object? obj)
    {
        return obj is OrderedIndexPair other && Equals(other);
    }

    public override int GetHashCode()
    {
        return (First, Second).GetHashCode();
    }

    public override string ToString()
    {
        return $"{First}{StringTable.Get(-1649596040)}{Second}";
    }
}
