using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ML.Utils.Extensions;

/// <summary>
///     Methods for objects of <see cref="IEnumerable{T}"/> for common use.
/// </summary>
public static class EnumerableExtensions
{
    /// <summary>
    ///     A method that determines whether the collection is empty.
    /// </summary>
    /// <typeparam name="T">A generic type of collection elements.</typeparam>
    /// <param name="values">Collection.</param>
    /// <returns>Is the collection empty.</returns>
    [DebuggerStepThrough]
    public static bool IsEmpty<T>(this IEnumerable<T> values)
    {
        // Any stops at the first element, so this is cheap on any sequence; a null source throws
        // ArgumentNullException.
        return !values.Any();
    }

    /// <summary>
    ///     A method that determines whether the collection is empty with a criterion.
    /// </summary>
    /// <typeparam name="T">A generic type of collection elements.</typeparam>
    /// <param name="value">Collection.</param>
    /// <param name="predicate">Criterion.</param>
    /// <returns>Is the collection empty.</returns>
    [DebuggerStepThrough]
    public static bool IsEmpty<T>(this IEnumerable<T> value, Func<T, bool> predicate)
    {
        // True when no element matches, including an empty sequence; a null predicate throws
        // ArgumentNullException.
        return !value.Any(predicate);
    }
}
