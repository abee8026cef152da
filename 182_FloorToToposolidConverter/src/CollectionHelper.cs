using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Small checks on lists that may be null.
/// </summary>
internal static partial class CollectionHelper
{
    internal static bool Exist<T>(IEnumerable<T> items) => IsNotNullOrEmpty(items);

    internal static bool HasAny<T>(this IEnumerable<T> items) => IsNotNullOrEmpty(items);

    internal static bool IsNotNullOrEmpty<T>(this IEnumerable<T> items) => items != null && items.Any();
}
