/*
 * Null-checking list helpers that read Count and index 0 directly: ListAny reports whether the
 * list has items, and ListFirstOrDefault returns the first item or default(T) when the list is
 * empty.
 */
using System;
using System.Collections.Generic;

namespace RhinoImport.Helpers
{
    internal static class Optimized
    {
        internal static bool ListAny<T>(List<T> list)
        {
            if (list == null) throw new ArgumentNullException();
            return list.Count != 0;
        }

        internal static T ListFirstOrDefault<T>(List<T> list)
        {
            if (list == null) throw new ArgumentNullException();

            return list.Count > 0 ? list[0] : default(T);
        }
    }
}
