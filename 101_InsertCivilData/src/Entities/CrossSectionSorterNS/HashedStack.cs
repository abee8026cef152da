/*
 * A set-backed pool that hands out items one at a time in unspecified order and lets callers drop
 * batches of items; duplicates in the input collapse into one.
 */
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.CrossSectionSorterNS
{
    internal class HashedStack<T>
    {
        private readonly HashSet<T> _hashSet;

        public HashedStack(IList<T> list)
        {
            _hashSet = list.ToHashSet();
        }

        public bool Contains(T elem)
        {
            return _hashSet.Contains(elem);
        }

        /// <summary>
        /// Returns default(T) when the pool is empty; otherwise it removes and returns an arbitrary
        /// element.
        /// </summary>
        public T GetFirstItem()
        {
            if (!_hashSet.Any())
                return default(T);
            var value = _hashSet.FirstOrDefault();
            _hashSet.Remove(value);
            return value;
        }

        public bool Any()
        {
            return _hashSet.Any();
        }

        /// <summary>
        /// Items that are not present are ignored.
        /// </summary>
        public void Remove(IList<T> list)
        {
            foreach (var t in list)
                _hashSet.Remove(t);
        }
    }
}
