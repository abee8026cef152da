/*
 * Finds, for a point picked on an imported instance, the connected chain of curves nearest to it.
 * ReadChains checks the flag and the element type and gets an R-tree of curves from the geometry
 * finder. It then picks the curve closest to the click inside a small box around it and
 * flood-fills outward through curves whose padded boxes overlap and which geometrically intersect
 * the current one. A separate path turns referenced curves and polylines into line segments,
 * orders them with GeomUtils.OrderCurves and keeps the first ordered chain.
 */
using CurveDrawerNS.Utils;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Common.XYZComparerNS;
using RTree;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class ImportedCurveProvider : ICurveChainReader
{
	/// <summary>
	/// Supplies the spatial index of curves for a reference; ReadChains returns no chains when it
	/// gives null.
	/// </summary>
	private readonly IGeometryFinder geometryFinder;

	public IList<IList<Curve>> ReadChains(Document doc, Autodesk.Revit.DB.Reference x, bool needs)
	{
		// Every early exit returns an empty outer list rather than null.
		if (!needs)
		{
			return new List<IList<Curve>>();
		}
		ImportInstance importInstance = doc.GetElement(x) as ImportInstance;
		if (importInstance == null)
		{
			return new List<IList<Curve>>();
		}

		XYZ globalPoint = x.GlobalPoint;
		RTree<Curve> rtree = CurveSearchService(x);
		if (rtree == null)
		{
			return new List<IList<Curve>>();
		}

		IList<Curve> item = NearestCurvesToPoint(rtree, globalPoint);
		// On success there is exactly one chain, which is empty if no curve lies near the click.
		return new List<IList<Curve>>
		{
			item
		};
	}

	private RTree<Curve> CurveSearchService(Autodesk.Revit.DB.Reference selectedRef)
	{
		RTree<Curve> result = geometryFinder.FindGeometry(selectedRef);
		return result;
	}

	private IList<Curve> GetOrderedDWGCurervIfExists(Document doc, List<Autodesk.Revit.DB.Reference> x, Transform coordForDWGCorrectCover)
	{
		List<Curve> curves = x
			.Select(y => doc.GetElement(y).GetGeometryObjectFromReference(y))
			.SelectMany(GetGStylesMixedConverter)
			.ToList();
		// Only the first chain from OrderCurves is kept, transformed when a transform is given;
		// with no chains the result is null.
		IList<Curve> result = GeomUtils.OrderCurves(curves)
			.Select(z => z.Select(y => (coordForDWGCorrectCover == null) ? y : y.CreateTransformed(coordForDWGCorrectCover)).ToList())
			.FirstOrDefault();
		return result;
	}

	private IList<Curve> GetGStylesMixedConverter(GeometryObject x)
	{
		switch (x)
		{
			case Curve curve:
				return new List<Curve>
				{
					curve
				};
			case PolyLine polyLine:
				return ToArrayCurves(polyLine);
			default:
				return new List<Curve>();
		}
	}

	private IList<Curve> ToArrayCurves(PolyLine x)
	{
		IList<XYZ> coordinates = x.GetCoordinates();
		// Coordinates pass through InitialiseAndDistinct first; consecutive survivors become line
		// segments, so n points give n - 1 lines and fewer than two give none.
		IList<XYZ> filtered = new RTreeXYZComparer().InitialiseAndDistinct(coordinates, 0.0032808398950131233, false);
		List<Curve> list = new List<Curve>();
		for (int i = 0; i < filtered.Count - 1; i++)
		{
			XYZ first = filtered[i];
			XYZ second = filtered[i + 1];
			Line curve = Line.CreateBound(first, second);
			list.Add(curve);
		}

		IList<Curve> result = list;
		return result;
	}

	private IList<Curve> NearestCurvesToPoint(RTree<Curve> rTree, XYZ selectedByUserPoint)
	{
		RTree.Rectangle searchRect = NewDefaultRectangle(new List<XYZ> { selectedByUserPoint });
		// Curves crossing the box and curves wholly inside it are merged with Union, so each
		// appears once.
		List<Curve> found = rTree.Intersects(searchRect).Union(rTree.Contains(searchRect)).ToList();
		Curve curve = found.OrderBy(item => item.Distance(selectedByUserPoint)).FirstOrDefault();
		IList<Curve> result;
		if (curve == null)
		{
			result = new List<Curve>();
		}
		else
		{
			result = CurveSearch(curve, rTree).ToList();
		}
		return result;
	}

	private IList<Curve> CurveSearch(Curve curveAsStartPoint, RTree<Curve> rTree)
	{
		HashSet<Curve> curvesHashSet = new HashSet<Curve>();
		Stack<Curve> unprocessedCrvs = new Stack<Curve>();
		unprocessedCrvs.Push(curveAsStartPoint);
		// The start curve enters the result before any check, so it is returned even if it is
		// unbound or closed.
		curvesHashSet.Add(curveAsStartPoint);
		while (unprocessedCrvs.Count > 0)
		{
			Curve item = unprocessedCrvs.Pop();
			// Unbound and closed curves popped from the stack are neither added nor expanded, so
			// the search never branches through them.
			if (!item.IsBound)
			{
				continue;
			}

			if (CurveExtensions.IsClosedCurve(item))
			{
				continue;
			}

			curvesHashSet.Add(item);

			IList<XYZ> pointsForSerch = item.Tessellate();
			RTree.Rectangle rectFromPnts = NewDefaultRectangle(pointsForSerch);
			// Candidates come from a padded box around the tessellated points and must then
			// actually intersect the current curve.
			IEnumerable<Curve> collection2 = CurveSearch(rTree, rectFromPnts).Except(new List<Curve> { item });
			List<Curve> touching = collection2
				.Where(curve => curve.IsBound)
				.Where(curve => curve.Intersect(item) != SetComparisonResult.Disjoint)
				.ToList();
			// A curve with the same start and end as the current one, in the same order, is
			// skipped as a duplicate; already collected curves are skipped too, which lets the
			// loop end.
			List<Curve> collection = touching
				.Where(curve => !(curve.GetEndPoint(0).IsAlmostEqualTo(item.GetEndPoint(0)) && curve.GetEndPoint(1).IsAlmostEqualTo(item.GetEndPoint(1))))
				.Where(curve => !curvesHashSet.Contains(curve))
				.ToList();

			foreach (Curve item2 in collection)
			{
				unprocessedCrvs.Push(item2);
			}
		}

		IList<Curve> result = curvesHashSet.ToList();
		return result;
	}

	/// <summary>
	/// Only intersection is tested here, unlike NearestCurvesToPoint, which also adds contained
	/// curves.
	/// </summary>
	private IList<Curve> CurveSearch(RTree<Curve> x, RTree.Rectangle y)
	{
		IList<Curve> result = x.Intersects(y).ToList();
		return result;
	}

	private RTree.Rectangle NewDefaultRectangle(IList<XYZ> refsPoints)
	{
		// Each side is padded by 0.1: a single point (1, 2, 3) yields X 0.9..1.1, Y 1.9..2.1, Z
		// 2.9..3.1, and the bounds are cast to float for the tree.
		double minX = refsPoints.Min(xyz => xyz.X) - 0.1;
		double maxX = refsPoints.Max(xyz => xyz.X) + 0.1;
		double minY = refsPoints.Min(xyz => xyz.Y) - 0.1;
		double maxY = refsPoints.Max(xyz => xyz.Y) + 0.1;
		double minZ = refsPoints.Min(xyz => xyz.Z) - 0.1;
		double maxZ = refsPoints.Max(xyz => xyz.Z) + 0.1;
		var result = new RTree.Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
		return result;
	}
}
