using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Small collection checks used by the topography tools.
/// </summary>
internal static class CollectionHelpers
{
    internal static bool Any<T>(IEnumerable<T> items) => items != null && items.Any();
}
