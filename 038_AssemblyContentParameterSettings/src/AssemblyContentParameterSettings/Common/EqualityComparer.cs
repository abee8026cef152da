namespace AssemblyContentParameterSettings.Common
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Compares the key dictionaries of grouped rows by content: equal when they hold the same keys
    /// with equal values.
    /// </summary>
    public class EqualityComparer<T> : IEqualityComparer<T>
        where T : IDictionary<string, object>
    {
        public bool Equals(T x, T y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null || x.Count != y.Count)
            {
                return false;
            }

            return x.All(pair => y.TryGetValue(pair.Key, out var value) && Equals(pair.Value, value));
        }

        public int GetHashCode(T obj)
        {
            int hash = 17;
            foreach (var pair in obj.OrderBy(p => p.Key))
            {
                hash = (hash * 31) + pair.Key.GetHashCode();
                hash = (hash * 31) + (pair.Value?.GetHashCode() ?? 0);
            }

            return hash;
        }
    }
}
