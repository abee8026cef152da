using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Checks on collections that may be null.
/// </summary>
internal static partial class CollectionHelper
{
    public static bool HasItems<T>(this IEnumerable<T> items) => items != null && items.Any();
}
