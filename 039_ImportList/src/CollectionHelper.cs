using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Checks on lists that may be null (the import list's part).
/// </summary>
internal static partial class CollectionHelper
{
    public static bool IsListWithItems<T>(IEnumerable<T> items) => IsNotNullOrEmpty(items);
}
