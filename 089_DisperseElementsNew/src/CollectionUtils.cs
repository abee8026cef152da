using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The scatter tool's checks on a collection before it is read: there and not empty (the same check
/// under the names its callers use).
/// </summary>
internal static class CollectionUtils
{
    public static bool HasItems<T>(IEnumerable<T> items) => items != null && items.Any();

    public static bool IsInfoCollectionRevitCategory<T>(this IEnumerable<T> items) => HasItems(items);

    public static bool IsValuable<T>(IEnumerable<T> items) => HasItems(items);

    public static bool jm<T>(IEnumerable<T> items) => HasItems(items);
}
