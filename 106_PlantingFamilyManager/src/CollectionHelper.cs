using System.Collections.Generic;
using System.Linq;

// The maker's collection helpers (a global class that each part extends): the planting tool's names for IsNotNullOrEmpty,
// and its list without the missing items.
internal static partial class CollectionHelper
{
    internal static bool nm<T>(IEnumerable<T> items) => IsNotNullOrEmpty(items);
    internal static bool CheckIfListIsValid<T>(IEnumerable<T> items) => IsNotNullOrEmpty(items);
    internal static bool IsNotEmpty<T>(IEnumerable<T> items) => IsNotNullOrEmpty(items);
    internal static bool AnyEx<T>(this IEnumerable<T> items) => IsNotNullOrEmpty(items);
    internal static bool IsExisting<T>(this IEnumerable<T> items) => IsNotNullOrEmpty(items);
    internal static IEnumerable<T> NoNull<T>(this IEnumerable<T> items) => items.Where(item => item != null);
    internal static bool IsCorrectSequence<T>(IEnumerable<T> items) => IsNotNullOrEmpty(items);
    internal static bool AnyItem<T>(this IEnumerable<T> items) => IsNotNullOrEmpty(items);
    internal static bool CheckIfCollectionIsNullOrEmpty<T>(this IEnumerable<T> items) => !IsNotNullOrEmpty(items);
}
