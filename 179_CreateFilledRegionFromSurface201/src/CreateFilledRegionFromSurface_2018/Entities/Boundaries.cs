/*
 * Holds a list of CurveLoop boundaries and passes every list operation straight to a private List,
 * with constructors taking either one loop or any sequence of loops.
 */
namespace CreateFilledRegionFromSurface_2018.Entities
{
	using System.Collections;
	using System.Collections.Generic;
	using Autodesk.Revit.DB;

	public class Boundaries : IList<CurveLoop>
	{
		/// <summary>
		/// The backing list keeps insertion order, so a collection built from a single loop has
		/// that loop at index 0.
		/// </summary>
		private readonly List<CurveLoop> BoundariesList = new List<CurveLoop>();

		public Boundaries(CurveLoop outerBoundary)
		{
			this.BoundariesList.Add(outerBoundary);
		}

		/// <summary>
		/// Loops are copied in enumeration order; a null sequence makes AddRange throw
		/// ArgumentNullException.
		/// </summary>
		public Boundaries(IEnumerable<CurveLoop> boundaries)
		{
			this.BoundariesList.AddRange(boundaries);
		}

		public IEnumerator<CurveLoop> GetEnumerator()
		{
			return this.BoundariesList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public void Add(CurveLoop item)
		{
			this.BoundariesList.Add(item);
		}

		public void Clear()
		{
			this.BoundariesList.Clear();
		}

		public bool Contains(CurveLoop item)
		{
			return this.BoundariesList.Contains(item);
		}

		public void CopyTo(CurveLoop[] array, int arrayIndex)
		{
			this.BoundariesList.CopyTo(array, arrayIndex);
		}

		public bool Remove(CurveLoop item)
		{
			return this.BoundariesList.Remove(item);
		}

		public int Count => this.BoundariesList.Count;

		/// <summary>
		/// Reported as writable, and every mutator changes the backing list directly.
		/// </summary>
		public bool IsReadOnly => false;

		public int IndexOf(CurveLoop item)
		{
			return this.BoundariesList.IndexOf(item);
		}

		public void Insert(int index, CurveLoop item)
		{
			this.BoundariesList.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			this.BoundariesList.RemoveAt(index);
		}

		public CurveLoop this[int index]
		{
			get => this.BoundariesList[index];
			set => this.BoundariesList[index] = value;
		}
	}
}
