using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Small collection checks used by the topography tools.
/// </summary>
internal static class CollectionHelpers
{
    internal static bool Any<T>(IEnumerable<T> items) => items != null && items.Any();

    internal static bool Exists<T>(IEnumerable<T> items) => items != null && items.Any();

    internal static bool HasAny<T>(IEnumerable<T> items) => items != null && items.Any();

    internal static bool HasItems<T>(IEnumerable<T> items) => items != null && items.Any();
}
