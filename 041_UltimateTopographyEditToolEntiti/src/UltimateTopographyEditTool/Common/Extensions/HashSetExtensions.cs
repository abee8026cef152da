/*
 * Removes and returns one element of a hash set.
 */
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Common.Extensions;

internal static class HashSetExtensions
{
    public static T? Pop<T>(this HashSet<T> items)
    {
        // Which element comes last is unspecified; an empty set yields default.
        var result = items.LastOrDefault();
        if (result != null)
        {
            items.Remove(result);
        }

        return result;
    }
}
