// Stand-in for Microsoft.Practices.ObjectBuilder2 (shipped in the old Unity assembly): the ForEach extension on sequences.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.ObjectBuilder2
{
    public static class EnumerableExtensions
    {
        public static void ForEach<TItem>(this IEnumerable<TItem> sequence, Action<TItem> action)
        {
            foreach (var item in sequence) action(item);
        }
    }
}
