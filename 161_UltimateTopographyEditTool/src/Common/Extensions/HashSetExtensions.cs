using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Common.Extensions;

/// <summary>
/// Extensions for <see cref="HashSet{T}"/>.
/// </summary>
internal static class HashSetExtensions
{
    #region Public methods

    /// <summary>
    /// Takes last element.
    /// </summary>
    public static T Pop<T>(this HashSet<T> items)
    {
        // LastOrDefault on an empty set yields default, so popping an empty set returns null for
        // reference types.
        var item = items.LastOrDefault();
        // A null or default result is not removed, so for value types a default element stays in
        // the set.
        if (item is not null)
            items.Remove(item);

        return item;
    }
    #endregion
}
