/*
 * Negated Any helpers that read as emptiness tests, optionally for elements matching a predicate;
 * DebuggerStepThrough skips them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace FilledRegionMy.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        [DebuggerStepThrough]
        public static bool IsEmpty<T>(this IEnumerable<T> values) => !values.Any();

        /// <summary>
        /// True when no element matches, which includes an empty sequence.
        /// </summary>
        [DebuggerStepThrough]
        public static bool IsEmpty<T>(this IEnumerable<T> value, Func<T, bool> predicate) => !value.Any(predicate);
    }
}
