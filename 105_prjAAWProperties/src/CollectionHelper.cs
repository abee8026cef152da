using System.Collections.Generic;

internal static partial class CollectionHelper
{
    /// <summary>
    /// True when the list holds at least one item.
    /// </summary>
    internal static bool df<T>(IEnumerable<T> items) => IsNotNullOrEmpty(items);

    internal static bool IsNullOrEmpty<T>(this IEnumerable<T> items) => !IsNotNullOrEmpty(items);
}
