using System.Collections.Generic;
using System.Linq;

// The maker's list helper (global class): what its callers ask of a list.
internal static class ListHelper
{
    /// <summary>Whether the list is there and holds at least one item.</summary>
    internal static bool HasItems<T>(IEnumerable<T> list) => list != null && list.Any();

    /// <summary>Whether the list is there and holds at least one item (the curve drawer's name for HasItems).</summary>
    internal static bool bjd<T>(IEnumerable<T> list) => HasItems(list);

    /// <summary>Whether the list is there and holds at least one item.</summary>
    internal static bool IsNotEmpty<T>(IEnumerable<T> list) => HasItems(list);

    /// <summary>Whether the list is there and holds at least one item.</summary>
    internal static bool HasAny<T>(IEnumerable<T> list) => HasItems(list);

    /// <summary>Whether the list is there and holds at least one item.</summary>
    internal static bool Any<T>(IEnumerable<T> list) => HasItems(list);

    /// <summary>Whether the array is there and holds at least one item.</summary>
    internal static bool bje<T>(T[] array) => array != null && array.Length > 0;

    /// <summary>Whether the list is there and holds at least one item.</summary>
    internal static bool HasValues<T>(IEnumerable<T> list) => HasItems(list);
}
