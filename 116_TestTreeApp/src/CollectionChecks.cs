using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The tree connection tool's check before it reads a list: present and not empty.
/// </summary>
internal static partial class CollectionChecks
{
    public static bool fh<T>(this IEnumerable<T> items) => items != null && items.Any();
}
