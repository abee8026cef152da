using System.Collections.Generic;

// The maker's collection helpers (a global class that each part extends): the planting tool's name for IsNotNullOrEmpty.
internal static partial class CollectionHelper
{
    internal static bool nm<T>(IEnumerable<T> items) => IsNotNullOrEmpty(items);
}
