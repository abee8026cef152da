using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Holds two values.
/// </summary>
/// <typeparam name="T0"></typeparam>
/// <typeparam name="T1"></typeparam>
internal sealed class Pair<T0, T1>
{
    /// <summary>
    /// The first value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 _getValue;

    /// <summary>
    /// The second value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 _getValue1;

    /// <summary>
    /// Creates the Pair.
    /// </summary>
    /// <param name="value">First value.</param>
    /// <param name="value1">Second value.</param>
    [DebuggerHidden]
    public Pair(T0 value, T1 value1)
    {
        _getValue = value;
        _getValue1 = value1;
    }

    /// <summary>
    /// Gets the first value.
    /// </summary>
    public T0 GetFirst()
    {
        return _getValue;
    }

    /// <summary>
    /// Gets the second value.
    /// </summary>
    public T1 GetSecond()
    {
        return _getValue1;
    }

    /// <summary>
    /// Indicates whether the current object is equal to another object of the same type.
    /// </summary>
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // A different type or null gives a null pair, so the result is false unless both are the
        // same reference.
        var pair = obj as Pair<T0, T1>;
        return ReferenceEquals(this, pair) ||
               pair != null && EqualityComparer<T0>.Default.Equals(_getValue, pair._getValue) &&
               EqualityComparer<T1>.Default.Equals(_getValue1, pair._getValue1);
    }

    /// <summary>
    /// Serves as a hash function for a particular type.
    /// </summary>
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Combines both hashes with fixed multipliers, so pairs that are Equals always share a
        // hash code and swapped values usually differ.
        return (-681951851 + EqualityComparer<T0>.Default.GetHashCode(_getValue)) * -1521134295 +
               EqualityComparer<T1>.Default.GetHashCode(_getValue1);
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    [DebuggerHidden]
    public override string ToString()
    {
        // A null value prints as empty text, so a pair with a null first value gives ", second".
        return string.Format(null, "{0}, {1}",
            _getValue != null ? _getValue.ToString() : null,
            _getValue1 != null ? _getValue1.ToString() : null);
    }
}
