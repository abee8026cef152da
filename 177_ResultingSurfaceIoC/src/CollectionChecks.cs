using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Checks of lists before they are used: that there is something in them, and that none of their items is missing.
/// </summary>
internal static class CollectionChecks
{
    public static bool AnyItem<T>(IEnumerable<T> items) => items != null && items.Any();

    public static bool HasItems<T>(IEnumerable<T> items) => AnyItem(items);

    public static bool HasAny<T>(IEnumerable<T> items) => AnyItem(items);

    public static bool IsNotEmpty<T>(IEnumerable<T> items) => AnyItem(items);

    public static bool IsAllGood<T>(this IEnumerable<T> items) => items != null && items.All(x => x != null);
}
