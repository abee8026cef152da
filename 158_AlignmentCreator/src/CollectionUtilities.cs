using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Collection checks the alignment creator shares.
/// </summary>
internal static class CollectionUtilities
{
    /// <summary>
    /// True when the collection exists and holds at least one item.
    /// </summary>
    public static bool AnyItems<T>(IEnumerable<T> items)
    {
        return items != null && items.Any();
    }
}
