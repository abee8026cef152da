using System.Collections.Generic;
using System.Linq;

internal static class CollectionExtensions
{
    /// <summary>
    /// True when the sequence exists and holds at least one item.
    /// </summary>
    public static bool NotNullOrEmpty<T>(this IEnumerable<T> items)
    {
        return items != null && items.Any();
    }
}
