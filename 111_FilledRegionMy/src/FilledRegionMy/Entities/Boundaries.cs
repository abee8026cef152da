/*
 * Holds the curve loops of a region's boundary in a private List<CurveLoop> and exposes them
 * through IList<CurveLoop>. An instance can therefore be passed wherever that interface is taken,
 * such as the boundary argument of FilledRegion.Create. Every member forwards directly to the
 * inner list, so order, duplicates and index errors behave exactly as they do for List<T>.
 */
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FilledRegionMy.Entities
{
    public class Boundaries : IList<CurveLoop>
    {
        /// <summary>
        /// Owns the loops; callers get its elements and an enumerator over it, never the list
        /// itself.
        /// </summary>
        readonly List<CurveLoop> _list = new List<CurveLoop>();

        /// <summary>
        /// Starts with one loop, the outer boundary, at index 0; inner loops can be appended later
        /// with Add.
        /// </summary>
        public Boundaries(CurveLoop outerBoundary)
        {
            _list.Add(outerBoundary);
        }

        public Boundaries(IEnumerable<CurveLoop> boundaries)
        {
            _list.AddRange(boundaries);
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public IEnumerator<CurveLoop> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(CurveLoop item)
        {
            _list.Add(item);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public bool Contains(CurveLoop item)
        {
            return _list.Contains(item);
        }

        public void CopyTo(CurveLoop[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }

        public bool Remove(CurveLoop item)
        {
            return _list.Remove(item);
        }

        public int IndexOf(CurveLoop item)
        {
            return _list.IndexOf(item);
        }

        public void Insert(int index, CurveLoop item)
        {
            _list.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }

        public CurveLoop this[int index]
        {
            get { return _list[index]; }
            set { _list[index] = value; }
        }
    }
}
