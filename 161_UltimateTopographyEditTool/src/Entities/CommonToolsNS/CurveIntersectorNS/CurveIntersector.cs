/*
 * Finds the points where curves of one set cross curves of another. The second set is loaded into
 * an R-tree once, and each curve of the first set queries it with its bounding rectangle. Only the
 * candidate pairs found that way are intersected exactly, and points lying on an end of either
 * curve are skipped.
 */
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurveIntersectorNS;

internal class CurveIntersector : ICurveIntersector
{
    // The tolerance the rectangle creator pads points by.
    private const double EPS = 0.001;
    private readonly IRectangleCreator _rectangleCreator;

    public CurveIntersector(IRectangleCreator rectangleCreator)
    {
        _rectangleCreator = rectangleCreator;
    }

    public IList<XYZ> GetInterPoints(IList<Curve> firstSet, IList<Curve> secondSet)
    {
        var tree = _rectangleCreator.GetTree(secondSet);

        return firstSet.SelectMany(s => Inetrsect(s, tree)).ToList();
    }

    private IEnumerable<XYZ> Inetrsect(Curve curve, RTree<Curve> tree)
    {
        var boundingBox = _rectangleCreator.GetRectangle(curve);

        var bc = tree.Intersects(boundingBox);

        return bc.SelectMany(s => IntersectCurves(s, curve)).ToList();
    }

    private IEnumerable<XYZ> IntersectCurves(Curve curve, Curve curve1)
    {
        var result = curve.Intersect(curve1, out var intersectionResultArray);

        // Only Overlap yields intersection points here; Disjoint, Subset, Superset and Equal
        // results all return nothing.
        if (result.Equals(SetComparisonResult.Overlap) is false)
        {
            return [];
        }

        var curvesEndPoints = Enumerable.Range(0, 2)
            .Select(curve.GetEndPoint)
            .ToList();

        var otherCurvesEndPoints = Enumerable.Range(0, 2)
            .Select(curve1.GetEndPoint)
            .ToList();

        var allEndPoints = curvesEndPoints.Concat(otherCurvesEndPoints)
            .ToList();

        // Points within EPS of any of the four end points are dropped, so two lines meeting end to
        // end at (0,0,0) give no point, while lines crossing at their middles do.
        return intersectionResultArray.Cast<IntersectionResult>()
            .Select(s => s.XYZPoint)
            .Where(x => allEndPoints.All(y => y.DistanceTo(x) > EPS))
            .ToList();
    }
}
