using System.Collections.Generic;
using System.Linq;

namespace PlantMixParameterSettings.Common
{
    /// <summary>
    /// Compares grouping keys (dictionaries of field values) by their entries.
    /// </summary>
    public class EqualityComparer<T> : IEqualityComparer<T> where T : IDictionary<string, object>
    {
        public bool Equals(T x, T y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null || x.Count != y.Count)
                return false;
            return x.All(pair => y.TryGetValue(pair.Key, out var value) && Equals(pair.Value, value));
        }

        public int GetHashCode(T obj)
        {
            unchecked
            {
                int hash = 17;
                foreach (var pair in obj)
                    hash = hash * 31 + (pair.Key.GetHashCode() ^ (pair.Value?.GetHashCode() ?? 0));
                return hash;
            }
        }
    }
}
