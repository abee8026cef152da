using System;
using System.Collections.Generic;
using System.Linq;

namespace AI.RevitFloorIsogypsumGenerator
{
    /// <summary>
    /// Emptiness checks of the generator's collections (here, not in Utils.Extensions beside the other
    /// extensions: 053's global CollectionExtensions would hide it there).
    /// </summary>
    public static class CollectionExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> values)
        {
            return !values.Any();
        }

        /// <summary>
        /// True when no item matches, an empty collection included.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> values, Func<T, bool> predicate)
        {
            return !values.Any(predicate);
        }

        public static bool IsNotEmpty<T>(IEnumerable<T> values)
        {
            return values.Any();
        }
    }
}
