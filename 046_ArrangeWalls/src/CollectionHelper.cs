using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The list checks the wall arranger asks for.
/// </summary>
internal static partial class CollectionHelper
{
    internal static bool IsExists<T>(this IEnumerable<T> items) => IsNotNullOrEmpty(items);

    internal static bool IsNotNullOrEmptyList<T>(IEnumerable<T> items) => IsNotNullOrEmpty(items);
}
