/*
 * Keeps only the points that relate to a set of curves. The curves are indexed once in an R-tree.
 * A point is kept if a nearby indexed curve lies within a small distance of it, or if GeomUtils
 * finds it inside the curves' boundaries. ExtendPoints runs the same test on flattened copies and
 * returns the original 3D points.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.ObjInterface;
using UltimateTopographyEditTool.CustomToolsDetails;
using UltimateTopographyEditTool.Objects.AuxilaryClasses;
using UltimateTopographyEditTool.RevitGeometricObjects;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PointFilter : IPointListTrimmer
{
	private readonly ISpatialIndexer spatialIndexer;

	public PointFilter(ISpatialIndexer indexer)
	{
		spatialIndexer = indexer;
	}

	public IList<XYZ> TrimPoints(IList<XYZ> d, IList<Curve> h)
	{
		RTree.RTree<Curve> intersector = spatialIndexer.BuildCurveTree2(h, 0.001);
		return (from point in d
			where isGoodPoint(point, intersector)
			select point).ToList();
	}

	public IList<XYZ> ExtendPoints(IList<XYZ> p, IList<Curve> l)
	{
		// With no curves there is nothing to test against, so every point is returned unchanged in
		// a new list.
		if (!l.Any())
		{
			return p.ToList();
		}
		// The test elevation is the Z of the first tessellated point of the first curve. 0.0 is
		// used only when that curve is null.
		double elevation = l.FirstOrDefault()?.Tessellate()[0].Z ?? 0.0;
		Dictionary<XYZ, XYZ> dictionary = p.ToDictionary((XYZ point) => new XYZ(point.X, point.Y, elevation), (XYZ point) => point);
		List<XYZ> list = dictionary.Select((KeyValuePair<XYZ, XYZ> pair) => pair.Key).ToList();
		// The lookup works because TrimPoints returns the same key instances it was given, so each
		// kept key maps back to its unflattened original.
		return (from point in TrimPoints(list, l)
			select dictionary[point]).ToList();
	}

	private bool isGoodPoint(XYZ v, RTree.RTree<Curve> c)
	{
		return IsPointIntersectingWithLines(v, c) || IsPointContainedInBoundaries(v, c);
	}

	private bool IsPointContainedInBoundaries(XYZ p, RTree.RTree<Curve> cr)
	{
		return GeomUtils.IsPointInsideBoundaries(p, cr, 11);
	}

	private bool IsPointIntersectingWithLines(XYZ xyz, RTree.RTree<Curve> c)
	{
		// Only curves whose indexed bounds meet a small box around the point are measured, so the
		// exact Distance check runs on a few candidates.
		RTree.Rectangle rect = spatialIndexer.CreateBounds(xyz, 0.01);
		return c.Intersects(rect).Any((Curve d) => d.Distance(xyz) < GlobalParameters.DoublePointEpsilon * GlobalParameters.ImperialToMetricUnit);
	}
}
