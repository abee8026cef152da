/*
 * Emptiness tests built on LINQ Any, which stops at the first element or the first match.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace RevitFloorHoleCaps.Utils.Extensions
{
    public static class EnumerableExtensions
    {

        [DebuggerStepThrough]
        public static bool IsEmpty<T>(this IEnumerable<T> values)
        {
            return !values.Any();
        }

        /// <summary>
        /// With a predicate, returns true when no element satisfies it; an empty sequence also
        /// yields true.
        /// </summary>
        [DebuggerStepThrough]
        public static bool IsEmpty<T>(this IEnumerable<T> value, Func<T, bool> predicate)
        {
            return !value.Any(predicate);
        }
    }
}
