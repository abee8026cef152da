using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The schedule's collection check; the other checks of this global class are in 152 and 195.
/// </summary>
internal static partial class CollectionChecks
{
    public static bool IsNotEmpty<T>(IEnumerable<T> items) => items != null && items.Any();
}
