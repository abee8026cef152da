/*
 * Adds IsEmpty checks as the negation of Any, with or without a predicate; DebuggerStepThrough
 * keeps the debugger from stepping into them.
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
        public static bool IsEmpty<T>(this IEnumerable<T> values)
        {
            return values.Any() == false;
        }

        [DebuggerStepThrough]
        public static bool IsEmpty<T>(this IEnumerable<T> value, Func<T, bool> predicate)
        {
            return value.Any(predicate) == false;
        }
    }
}
