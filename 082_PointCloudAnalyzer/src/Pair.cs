/*
 * Holds two values that are fixed at construction, with value equality. Equals compares both parts
 * through the default equality comparers, GetHashCode mixes the same two hashes, and ToString
 * formats both parts through a format string from the resources.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class Pair<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;

    [System.Diagnostics.DebuggerHidden]
    public Pair(T0 item1, T1 item2)
    {
        this.first = item1;
        this.second = item2;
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
        // If obj is null or is not a Pair of the same type arguments, valueTuple is null and the
        // method returns false. The only exception is when obj is this very instance.
        var valueTuple = obj as Pair<T0, T1>;
        if (ReferenceEquals(this, valueTuple))
        {
            return true;
        }

        bool result;
        if (valueTuple != null)
        {
            var @default = System.Collections.Generic.EqualityComparer<T0>.Default;
            var otherFirst = valueTuple.first;
            // The second values are compared only when the first values match, and either mismatch
            // ends in false.
            if (@default.Equals(this.first, otherFirst))
            {
                var default2 = System.Collections.Generic.EqualityComparer<T1>.Default;
                var otherSecond = valueTuple.second;
                result = default2.Equals(this.second, otherSecond);
                return result;
            }
        }

        result = false;
        return result;
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // The hash is (seed + hash(first)) * multiplier + hash(second). Equal pairs therefore
        // always give equal hashes, and swapping the two parts usually gives a different one.
        return (-681951851 + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.first)) *
               -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.second);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // A null part is passed as a null argument, and string.Format renders that as empty text.
        return string.Format(null, ResourceStrings.GetString(
            1498864522), this.first != null
            ? this.first.ToString()
            : null, this.second != null
            ? this.second.ToString()
            : null);
    }
}
