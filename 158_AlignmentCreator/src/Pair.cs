/*
 * Immutable two-value holder with value equality over both items, usable as a dictionary or set
 * key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Pair<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 second;

    [DebuggerHidden]
    public Pair(T0 first, T1 second)
    {
        this.first = first;
        this.second = second;
    }

    public T0 FirstItem()
    {
        return this.first;
    }

    public T1 SecondItem()
    {
        return this.second;
    }

    /// <summary>
    /// Equal when it is the same instance, or another Pair with the same type arguments whose items
    /// match under the default comparers; null or any other type gives false.
    /// </summary>
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        Pair<T0, T1> other = obj as Pair<T0, T1>;
        return (object)this == (object)other
            || (other != null
                && EqualityComparer<T0>.Default.Equals(this.first, other.first)
                && EqualityComparer<T1>.Default.Equals(this.second, other.second));
    }

    /// <summary>
    /// Mixes both item hashes with fixed constants, using the same default comparers as Equals, so
    /// equal pairs hash alike.
    /// </summary>
    [DebuggerHidden]
    public override int GetHashCode() => 
        ((-681951851 + EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(this.second);

    [DebuggerHidden]
    public override string ToString()
    {
        // The format string comes from a resource lookup and receives both items' strings, with
        // null items passed as null.
        string format = ResourceStrings.rg(102794473);
        object[] args = new object[] { this.first?.ToString(), this.second?.ToString() };
        return string.Format((IFormatProvider)null, format, args);
    }
}
