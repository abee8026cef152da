using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Checks its callers make before they read a list: present and not empty.
/// </summary>
internal static partial class CollectionChecks
{
    public static bool HasItems<T>(IEnumerable<T> items) => items != null && items.Any();

    public static bool IsValid<T>(this IEnumerable<T> items) => HasItems(items);
}
