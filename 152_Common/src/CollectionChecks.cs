using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Checks that a collection is there and holds at least one item.
/// </summary>
internal static partial class CollectionChecks
{
	public static bool HasElements<T>(this IEnumerable<T> items) => items != null && items.Any();

	public static bool rg<T>(this IEnumerable<T> items) => items != null && items.Any();

	public static bool Valid<T>(this IEnumerable<T> items) => items != null && items.Any();
}
