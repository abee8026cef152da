/*
 * An immutable holder of two values with value equality. Two Pairs are equal when both parts are
 * equal under the default comparers, and the hash combines both parts, so a Pair can serve as a
 * dictionary key. ToString shows the parts as Item1 and Item2.
 */
using System;
using System.Collections.Generic;

internal sealed class Pair<T0, T1>
{
    /// <summary>
    /// The debugger hides the raw fields.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly
        T0 first;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly
        T1 second;

    [System.Diagnostics.DebuggerHidden]
    public Pair(T0 first, T1 second)
    {
        this.first = first;
        this.second = second;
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
        Pair<T0, T1> other = obj as Pair<T0, T1>;
        // Using "as" makes any object that is not this exact Pair<T0, T1> type compare unequal;
        // the ReferenceEquals check returns early for the same instance.
        return ReferenceEquals(this, other) || (other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.first, other.first) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.second, other.second));
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // The constant seed and multiplier mix the two component hashes; integer overflow wraps
        // under C#'s default unchecked context.
        return (2047230673 + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.second);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        string format = "< Item1" + " = {0} Item2" + " = {1} >";
        object[] args = new object[2];
        T0 firstValue = this.first;
        // A null part becomes a null argument, and string.Format prints that as empty text.
        args[0] = firstValue != null ? firstValue.ToString() : null;
        T1 secondValue = this.second;
        args[1] = secondValue != null ? secondValue.ToString() : null;
        return string.Format(format, args);
    }
}
