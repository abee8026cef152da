using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Checks on lists that may be null (the colour analysis's part).
/// </summary>
internal static partial class CollectionHelper
{
    public static bool AnyGoodElement<T>(this IEnumerable<T> items) => items != null && items.Any(item => item != null);

    public static bool AnyNoNull<T>(this IEnumerable<T> items) => AnyGoodElement(items);

    public static bool AnyNullSafety<T>(IEnumerable<T> items) => IsNotNullOrEmpty(items);

    public static bool IsValid<T>(IEnumerable<T> items) => IsNotNullOrEmpty(items);
}
