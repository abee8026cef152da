using System.Collections.Generic;

internal static partial class CollectionHelper
{
    internal static bool IsNotNullAndIsNotEmpty<T>(IEnumerable<T> items) => IsNotNullOrEmpty(items);
}
