using System.Collections.Generic;
using System.Linq;

// The maker's list helper (global class): what its callers ask of a list.
internal static class ListHelper
{
    /// <summary>Whether the list is there and holds at least one item.</summary>
    internal static bool HasItems<T>(IEnumerable<T> list) => list != null && list.Any();
}
