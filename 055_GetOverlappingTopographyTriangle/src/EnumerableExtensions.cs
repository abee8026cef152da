using System.Collections.Generic;
using System.Linq;

internal static class EnumerableExtensions
{
    /// <summary>
    /// Whether the sequence holds at least one item; a null sequence holds none.
    /// </summary>
    public static bool AnyAndNotNull<T>(this IEnumerable<T> items) => items != null && items.Any();

    /// <summary>
    /// Whether the sequence holds at least one item; a null sequence holds none.
    /// </summary>
    public static bool IsNotEmpty<T>(this IEnumerable<T> items) => items != null && items.Any();
}
