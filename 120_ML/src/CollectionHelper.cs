using System.Collections.Generic;

/// <summary>
/// The list check the isogypsum tools ask for.
/// </summary>
internal static partial class CollectionHelper
{
    internal static bool CheckIfNotEmpty<T>(this IEnumerable<T> items) => IsNotNullOrEmpty(items);
}
