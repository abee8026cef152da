/*
 * Detects where a tessellated spline crosses over itself, or crosses a set of boundary lines, at a
 * different height. Each check turns the curve into straight segments and indexes candidate curves
 * in an R-tree built by the spatial indexer. Only segments whose padded bounds touch are handed to
 * the predicate methods of the context objects. The context objects carry the current segment, its
 * position in tessellated order and the owning checker into those predicates. Both overloads
 * return true as soon as one conflict is found, and false when none is found or no segments
 * result.
 */
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class CurveOverlapChecker : ICurveValidator
{
	/// <summary>
	/// Removes near-duplicate tessellation points before segments are built, so consecutive points
	/// that nearly coincide do not become segments.
	/// </summary>
	private readonly UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS.IRTreeXYZComparer pointComparer;

	/// <summary>
	/// Builds the R-tree over candidate curves and the query rectangle for each segment, both
	/// padded by the same 0.001 value.
	/// </summary>
	private readonly ISpatialIndexer spatialIndexer;

	public CurveOverlapChecker(UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS.IRTreeXYZComparer pointComparer, ISpatialIndexer spatialIndexer)
	{
		this.pointComparer = pointComparer;
		this.spatialIndexer = spatialIndexer;
	}

	/// <summary>
	/// Returns true when some segment of the curve meets another, non-adjacent segment of the same
	/// curve at a conflicting height. Curves that are neither Hermite nor NURBS splines return
	/// false without any test.
	/// </summary>
	public bool IsValidCurve(Curve curve)
	{
		CurveOverlapChecker.LineItemContext itemContext;
		CurveOverlapChecker.LineIndexContext indexContext = new CurveOverlapChecker.LineIndexContext();
		indexContext.owner = this;
		if (!(curve is HermiteSpline) && !(curve is NurbSpline))
		{
			return false;
		}
		// Tessellation gives the ordered points, and CreateSegments joins each pair of neighbours,
		// so segment i runs from point i to point i+1.
		IList<XYZ> xYZs = curve.Tessellate();
		IList<Line> lines = this.CreateSegments(xYZs);
		// Maps each segment to its position in the list, so the adjacency test can compare
		// positions rather than geometry. The three selector delegates are created once on first
		// use and reused on later calls.
		indexContext.lineIndices = Enumerable.ToDictionary<ValueTuple<Line, int>, Line, int>(Enumerable.Select<Line, ValueTuple<Line, int>>(lines, LineIndexCache.indexedLineSelector ?? (LineIndexCache.indexedLineSelector = new Func<Line, int, ValueTuple<Line, int>>(LineIndexCache.Instance.ToIndexedLine))), LineIndexCache.lineSelector ?? (LineIndexCache.lineSelector = new Func<ValueTuple<Line, int>, Line>(LineIndexCache.Instance.GetLine)), LineIndexCache.indexSelector ?? (LineIndexCache.indexSelector = new Func<ValueTuple<Line, int>, int>(LineIndexCache.Instance.GetIndex)));
		// The tree holds the curve's own segments, so every query returns the queried segment
		// itself as well; IsOtherLine filters that one out.
		RTree<Curve> tree = this.spatialIndexer.BuildCurveTree(Enumerable.ToList<Curve>(Enumerable.Cast<Curve>(lines)), 0.001);
		using (IEnumerator<Line> enumerator = lines.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				CurveOverlapChecker.LineContext lineContext = new CurveOverlapChecker.LineContext();
				lineContext.indexContext = indexContext;
				lineContext.line = enumerator.Current;
				itemContext = new CurveOverlapChecker.LineItemContext();
				itemContext.lineContext = lineContext;
				// Looks up the current segment's position so that IsNonAdjacent can compare it
				// with the candidate's position.
				itemContext.index = itemContext.lineContext.indexContext.lineIndices[itemContext.lineContext.line];
				RTree.Rectangle rectangle = this.spatialIndexer.CreateCurveBounds(itemContext.lineContext.line, 0.001);
				// Candidates pass three filters in order: tree hits that are Lines, then ones
				// other than the current segment, then non-adjacent ones. Any that is left is
				// tested for a height conflict. Neighbouring segments always share an end point,
				// so they must be excluded before the height test.
				if (Enumerable.Any<Line>(Enumerable.Where<Line>(Enumerable.Where<Line>(Enumerable.OfType<Line>(tree.Intersects(rectangle)), new Func<Line, bool>(itemContext.lineContext.IsOtherLine)), new Func<Line, bool>(itemContext.IsNonAdjacent)), new Func<Line, bool>(itemContext.lineContext.HasHeightConflict)))
				{
					return true;
				}
			}
		}
		// Reached when no segment found a conflict, including when tessellation left fewer than
		// two distinct points and there were no segments at all.
		return false;
	}

	/// <summary>
	/// Intersects flattened copies of both lines and compares the original heights where they
	/// cross. It returns false if either flattened copy is not a Line or the copies do not
	/// intersect. Only the first intersection point is used.
	/// </summary>
	private bool IntersectsAtDifferentHeights(Line first, Line second)
	{
		Line line = UltimateTopographyEditTool.Tools.GeomUtils.FlatCurve(first) as Line;
		if (line == null)
		{
			return false;
		}
		Line line1 = UltimateTopographyEditTool.Tools.GeomUtils.FlatCurve(second) as Line;
		if (line1 == null)
		{
			return false;
		}
		XYZ xYZ = Enumerable.FirstOrDefault<XYZ>(CurveIntersectionExtensions.IntersectCurves(line, line1));
		if (xYZ == null)
		{
			return false;
		}
		double num = this.GetHeightAt(first, line, xYZ);
		double num1 = this.GetHeightAt(second, line1, xYZ);
		// Heights closer than 0.00001 count as the same, so lines that actually meet in 3D are not
		// reported.
		return Math.Abs(num - num1) > 0.00001;
	}

	/// <summary>
	/// Finds the parameter of the point on the flattened line, converts it to a 0–1 fraction and
	/// evaluates the original line at that fraction. For example, a point halfway along the flat
	/// copy gives 0.5, which evaluates to the midpoint of a line rising from z 0 to z 10, giving
	/// height 5.
	/// </summary>
	private double GetHeightAt(Line line, Line flatLine, XYZ point)
	{
		double parameter = flatLine.Project(point).Parameter;
		double num = flatLine.ComputeNormalizedParameter(parameter);
		return line.Evaluate(num, true).Z;
	}

	/// <summary>
	/// Returns true when any segment of the curve meets one of the boundary lines at a conflicting
	/// height. Unlike the other overload, it does not check the curve type and does not exclude
	/// neighbouring segments.
	/// </summary>
	public bool IsValidCurve(Curve curve, IList<Line> boundaryLines)
	{
		IList<XYZ> xYZs = curve.Tessellate();
		IList<Line> lines = this.CreateSegments(xYZs);
		// The tree is built from the boundary lines, not from the curve, so the curve's own
		// segments are never tested against each other here.
		RTree<Curve> tree = this.spatialIndexer.BuildCurveTree(Enumerable.ToList<Curve>(Enumerable.Cast<Curve>(boundaryLines)), 0.001);
		using (IEnumerator<Line> enumerator = lines.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				CurveOverlapChecker.CurveIntersectionContext intersectionContext = new CurveOverlapChecker.CurveIntersectionContext();
				intersectionContext.owner = this;
				intersectionContext.segment = enumerator.Current;
				RTree.Rectangle rectangle = this.spatialIndexer.CreateCurveBounds(intersectionContext.segment, 0.001);
				// Each boundary curve whose bounds touch the segment is filtered by IsOtherCurve
				// and then tested for a height conflict.
				if (Enumerable.Any<Curve>(Enumerable.Where<Curve>(tree.Intersects(rectangle), new Func<Curve, bool>(intersectionContext.IsOtherCurve)), new Func<Curve, bool>(intersectionContext.HasHeightConflict)))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Turns an ordered point list into consecutive bound lines; n distinct points yield n−1 lines,
	/// and zero or one point yields an empty list.
	/// </summary>
	private IList<Line> CreateSegments(IList<XYZ> points)
	{
		// The duplicate removal runs first, so Line.CreateBound is only given points that differ
		// by more than the comparer's tolerance.
		IList<XYZ> xYZs = this.pointComparer.InitialiseAndDistinct(points, 0.0032808398950131233, false);
		List<Line> lines = new List<Line>();
		for (int i = 0; i < xYZs.Count - 1; i++)
		{
			lines.Add(Line.CreateBound(xYZs[i], xYZs[i + 1]));
		}
		return lines;
	}

	private sealed partial class LineContext
	{
		/// <summary>
		/// The segment currently being tested; IsOtherLine and HasHeightConflict read it.
		/// </summary>
		public Line line;

		/// <summary>
		/// Shared for all iterations of one call, and gives each segment's predicates access to the
		/// position map and the owning checker.
		/// </summary>
		public CurveOverlapChecker.LineIndexContext indexContext;
	}

	private sealed partial class CurveIntersectionContext
	{
		public Line segment;

		/// <summary>
		/// Gives the per-segment predicates access to the checker's private height test.
		/// </summary>
		public CurveOverlapChecker owner;
	}

	private sealed partial class LineIndexCache
	{
		/// <summary>
		/// Delegate caches: each static field is filled on first use and then reused by every later
		/// call.
		/// </summary>
		public static readonly CurveOverlapChecker.LineIndexCache Instance = new CurveOverlapChecker.LineIndexCache();

		public static Func<Line, int, ValueTuple<Line, int>> indexedLineSelector;

		public static Func<ValueTuple<Line, int>, Line> lineSelector;

		public static Func<ValueTuple<Line, int>, int> indexSelector;
	}

	private sealed class LineIndexContext
	{
		/// <summary>
		/// Position of each segment in tessellated order, built once per call of the single-curve
		/// overload.
		/// </summary>
		public Dictionary<Line, int> lineIndices;

		public CurveOverlapChecker owner;
	}

	private sealed partial class LineItemContext
	{
		/// <summary>
		/// Position of the current segment, read from lineIndices before its candidates are
		/// filtered.
		/// </summary>
		public int index;

		public CurveOverlapChecker.LineContext lineContext;
	}
}
