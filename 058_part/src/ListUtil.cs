/*
 * Checks a list for items, and a null list throws instead of counting as empty.
 */
using System;
using System.Collections.Generic;

internal static class ListUtil
{
    internal static bool HasItems<T>(List<T> list)
    {
        if (list == null)
        {
            throw new ArgumentNullException();
        }

        return list.Count != 0;
    }
}
