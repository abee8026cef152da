using System.Collections.Generic;
using System.Linq;

// The maker's collection helper (global class) that 015's main logic calls on the meshes of a topography: the first item, or none.
internal static class a
{
    internal static T ap<T>(IEnumerable<T> items) => items.FirstOrDefault();
}
