using System.Collections.Generic;

// The collection check that 153's region selector calls (CollectionHelper is one global class in pieces across the parts).
internal static partial class CollectionHelper
{
    public static bool NotNullOrEmpty<T>(IEnumerable<T> items) => IsNotNullOrEmpty(items);
}
