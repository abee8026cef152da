using System.Collections.Generic;
using System.Linq;

// The maker's collection helper (global class): what its callers ask of a list.
internal static class Collections2
{
    /// <summary>Whether the list is there and holds at least one item.</summary>
    internal static bool IsNotNullOrEmpty<T>(IEnumerable<T> list) => list != null && list.Any();

    /// <summary>Whether the list is there and holds at least one item.</summary>
    internal static bool jl<T>(IEnumerable<T> list) => list != null && list.Any();
}
