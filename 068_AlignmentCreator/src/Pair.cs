/*
 * Immutable holder of two values with value equality: Equals and GetHashCode compare and combine
 * both items through EqualityComparer<T>.Default, so equal pairs can act as dictionary or set
 * keys, and GetFirst and GetSecond read the items back.
 */
using System;
using System.Collections.Generic;

internal sealed class Pair<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;

    [System.Diagnostics.DebuggerHidden]
    public Pair(T0 firstValue, T1 secondValue)
    {
        first = firstValue;
        second = secondValue;
    }

    public T0 GetFirst()
    {
        return this.first;
    }

    public T1 GetSecond()
    {
        return this.second;
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        Pair<T0, T1> anon = obj as Pair<T0, T1>;
        // The same reference gives true at once; a null or differently typed obj fails the as-cast
        // and gives false.
        return this == anon || (anon != null && EqualityComparer<T0>.Default.Equals(first, anon.first) && EqualityComparer<T1>.Default.Equals(second, anon.second));
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Mixes the two item hashes with fixed multipliers; a null item hashes to zero through the
        // default comparer.
        return ((-681951851 + EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(this.second);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        return string.Format(StringTable.Get(-1649593808), this.first, this.second);
    }
}
