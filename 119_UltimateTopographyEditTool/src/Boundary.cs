/*
 * Models a loop of sketch curves that can hold hole loops beneath it and a parent loop above it,
 * and answers geometric questions about that region. PreprocessCurves chains the stored curves end
 * to start and sets their winding. Point tests go through a spatial index of the curves, which
 * RebuildIndexes resets for the loop and its direct holes. Splitting, path extraction and corner
 * sampling find curves by projection or by position in the stored list, so they depend on that
 * list running in loop order.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class Boundary
{
    private readonly Document _doc;
    private readonly ISpatialIndexer _rTreeHelper;
    /// <summary>
    /// Distance under which a point counts as lying on a curve in the edge-proximity tests.
    /// </summary>
    private readonly double _duplicateTolerance;
    /// <summary>
    /// Spatial index over the loop's curves. IsPointInRegion and its helpers read this field
    /// directly, so it must already be built before they run.
    /// </summary>
    private RTree<Curve> _boundaryRtree;
    private IList<SketchCurve> _curves;
    /// <summary>
    /// Hole loops. The list reference is fixed, but AddChildren and RemoveChild change its
    /// contents.
    /// </summary>
    private readonly IList<Boundary> _holes;
    private Boundary _outerBoundary;

    public IList<SketchCurve> GetSketchCurves()
    {
        return _curves;
    }

    private void SetSketchCurves(IList<SketchCurve> curves)
    {
        _curves = curves;
    }

    public IList<Boundary> GetChildren()
    {
        return _holes;
    }

    public Boundary GetParent()
    {
        return _outerBoundary;
    }

    public void SetParent(Boundary outerBoundary)
    {
        _outerBoundary = outerBoundary;
    }

    private void PreprocessCurves()
    {
        // Zero or one curve has no neighbour to chain to.
        if (GetSketchCurves().Count < 2) return;
        for (var i = 1; i < GetSketchCurves().Count; i++)
        {
            var previousCurve = GetSketchCurves()[i - 1].Curve;
            var currentCurve = GetSketchCurves()[i].Curve;
            var distance = previousCurve.GetEndPoint(1).DistanceTo(currentCurve.GetEndPoint(0));
            // A start that already meets the previous end within 0.00001 is left as it is;
            // otherwise the current curve is reversed.
            if (distance < 0.00001) continue;
            GetSketchCurves()[i].ReverseCurve();
        }
        var curves = GetSketchCurves().Select(curve => curve.Curve).ToList();
        // After chaining, a counterclockwise loop is flipped, so the stored order ends up opposite
        // to what GeomUtils.IsCounterclockwise detects.
        if (!GeomUtils.IsCounterclockwise(curves)) return;
        SwitchCurveOrder();
    }

    private void SwitchCurveOrder()
    {
        // Flipping a loop needs both steps: each curve is reversed, and the list order is
        // reversed, so that ends still meet starts.
        foreach (var curve in GetSketchCurves())
        {
            curve.ReverseCurve();
        }
        SetSketchCurves(GetSketchCurves().Reverse().ToList());
    }

    public void AddChildren(IList<Boundary> holes)
    {
        foreach (var hole in holes)
        {
            GetChildren().Add(hole);
        }
    }

    public bool IsClosed()
    {
        // Closure compares the first start with the last end, so a single curve is never treated
        // as closed.
        if (GetSketchCurves().Count < 2) return false;
        return GetSketchCurves().First().Curve.GetEndPoint(0).DistanceTo(GetSketchCurves().Last().Curve.GetEndPoint(1)) < 0.00001;
    }

    /// <summary>
    /// Tests whether most of the sampled points of the given boundary lie inside this boundary
    /// </summary>
    public bool IsMostlyInside(Boundary innerBoundary)
    {
        // Samples only the start points of the inner loop's first 11 curves. A loop with fewer
        // curves yields fewer samples.
        var pointsInside = innerBoundary.PointsOnBoundary(11).Select(IsPointInside).ToList();
        var pointCountInside = pointsInside.Count(b => b);
        var pointCountOutside = pointsInside.Count(b => !b);
        // A strict majority is required, so a tie or an empty inner loop gives false.
        return pointCountInside > pointCountOutside;
    }

    public bool IsPointInside(XYZ xyzPoint)
    {
        var boundaryRtree = GetBoundaryRtree();
        return GeomUtils.IsPointInsideBoundaries(xyzPoint, boundaryRtree, 11);
    }

    private IList<XYZ> PointsOnBoundary(int n)
    {
        return GetSketchCurves().Take(n).Select(curve => curve.Curve.GetEndPoint(0)).ToList();
    }

    public Boundary FindChildAt(XYZ point)
    {
        // Null means the point is outside this loop entirely. Otherwise the first hole that
        // contains it is returned, or this loop if no hole does.
        if (!IsPointInside(point))
        {
            return null;
        }
        var innerBoundary = GetChildren().FirstOrDefault(hole => hole.IsPointInside(point));
        return innerBoundary ?? this;
    }

    public void RemoveChild(Boundary innerBoundary)
    {
        GetChildren().Remove(innerBoundary);
    }

    public IList<ElementId> GetElementIds()
    {
        return GetSketchCurves().Select(curve => curve.ElementId).ToList();
    }

    public IList<Curve> GetCurves()
    {
        return GetSketchCurves().Select(curve => curve.Curve).ToList();
    }

    public IList<SplitLine2> GetCorners()
    {
        var points = GetTessellatedPoints(LoopDirection.HeightControlPoints);
        var 抛物线点集 = new List<SplitLine2>();

        for (var i = 0; i < points.Count; i++)
        {
            // Neighbours wrap around the ends. With 3 points, index 0 gets prev 2 and next 1. A
            // single point is its own neighbour on both sides.
            var nextIndex = (i == points.Count - 1) ? 0 : i + 1;
            var prevIndex = (i == 0) ? points.Count - 1 : i - 1;

            var data = new SplitLine2
            (
            points[i],
            points[prevIndex],
            points[nextIndex],
            this
            );
            抛物线点集.Add(data);
        }

        return 抛物线点集;
    }

    public IList<XYZ> GetTessellatedPoints(LoopDirection samplingOption)
    {
        var allpoints = GetCurves()
            .SelectMany(curve => GetCurveTessellatedPoints(curve, samplingOption)).ToList();
        return allpoints;
    }

    private IList<XYZ> GetCurveTessellatedPoints(Curve curve, LoopDirection samplingOption)
    {
        var line = curve as Line;
        // Only straight lines get evenly spaced height control points; every other curve, and
        // every other sampling option, uses the curve's own tessellation.
        if (line != null && samplingOption.Equals(LoopDirection.HeightControlPoints))
        {
            return GetHeightControlPoints(line);
        }

        return curve.Tessellate();
    }

    private IList<XYZ> GetHeightControlPoints(Line line)
    {
        // Lines shorter than 1.0 fall back to plain tessellation.
        if (line.Length < 1.0)
        {
            return line.Tessellate();
        }
        // For length 2.5: n = 3 and spacing ≈ 0.833. Points sit at 0, 0.833 and 1.667, and the
        // exact end point is added at 2.5, giving n + 1 points with no gap longer than 1.0.
        var n = (int)(line.Length / 1.0) + 1;
        var totalXYZ = n + 1;
        var spacing = line.Length / n;
        var start = line.GetEndPoint(0);
        var pointList = new List<XYZ>();

        var direction = (line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize();

        for (var i = 0; i < totalXYZ - 1; i++)
        {
            var currentPoint = start + i * direction * spacing;
            pointList.Add(currentPoint);
        }
        // The end is appended exactly rather than computed from the direction, so rounding cannot
        // move it. Adjacent lines therefore each contribute their shared corner point.
        pointList.Add(line.GetEndPoint(1));
        return pointList;
    }

    public void SplitAt(XYZ xyzPoint)
    {
        var sketchCurve = GetSCurveAtPoint(xyzPoint);
        // A point that lies on no curve leaves the loop unchanged.
        if (sketchCurve == null)
        {
            return;
        }

        SplitSCurve(sketchCurve, xyzPoint);
    }

    public void SplitAt(IList<XYZ> points)
    {
        foreach (var point in points)
        {
            SplitAt(point);
        }
    }

    public void SplitAtEndpoints(XYZ xyzPoint1, XYZ xyzPoint2)
    {
        var sketchCurve1 = GetSCurveAtPoint(xyzPoint1);
        var sketchCurve2 = GetSCurveAtPoint(xyzPoint2);
        // When both points fall on the same curve, that curve is split once at both points rather
        // than twice.
        if (sketchCurve1 == sketchCurve2)
        {
            SplitSCurve(sketchCurve1, xyzPoint1, xyzPoint2);
            return;
        }

        SplitSCurve(sketchCurve1, xyzPoint1);
        SplitSCurve(sketchCurve2, xyzPoint2);
    }

    private SketchCurve GetSCurveAtPoint(XYZ xyzPoint)
    {
        // Of the curves that pass IsWithinCurve, the one where the point projects to the smallest
        // raw parameter wins. Null is returned when none qualify.
        return GetSketchCurves().Where(boundaryCurve => boundaryCurve.Curve.IsWithinCurve(xyzPoint))
            .OrderBy(boundaryCurve => boundaryCurve.Curve.Project(xyzPoint).RawParameter).FirstOrDefault();
    }

    public (IList<SketchCurve>, IList<SketchCurve>) GetPathsBetween(XYZ point1, XYZ point2)
    {
        // Each call walks forward from its first point's curve to its second point's curve. The
        // two results together cover the loop, and both include the curves at the two end points.
        var subBoundary1 = GetSubBoundary(point1, point2);
        var subBoundary2 = GetSubBoundary(point2, point1);
        return (subBoundary1, subBoundary2);
    }

    private IList<SketchCurve> GetSubBoundary(XYZ point1, XYZ point2)
    {
        var index1 = GetSketchCurves().IndexOf(GetSCurveAtPoint(point1));
        var index2 = GetSketchCurves().IndexOf(GetSCurveAtPoint(point2));
        // Either point being off the loop gives an empty path.
        if (index1 < 0 || index2 < 0) return new List<SketchCurve>();
        var indexListOfSubBoundary = new List<int> { index1 };
        while (indexListOfSubBoundary.Last() != index2)
        {
            // Both indexes lie on the loop here, so this walk always reaches index2.
            var element = indexListOfSubBoundary.Last() == GetSketchCurves().Count - 1 ? 0 : indexListOfSubBoundary.Last() + 1;
            // Example with 5 curves, index1 = 3 and index2 = 1: the walk collects 3, 4, 0, 1. With
            // equal indexes, the path is a single curve.
            indexListOfSubBoundary.Add(element);
        }
        return indexListOfSubBoundary.Select(i => GetSketchCurves()[i]).ToList();
    }

    public IList<Boundary> GetAllDescendants()
    {
        var boundaries = new List<Boundary>();
        // Gathers children and grandchildren only, two levels deep.
        boundaries.AddRange(new List<Boundary>(GetChildren()));
        boundaries.AddRange(GetChildren().SelectMany(hole => hole.GetChildren()));
        return boundaries;
    }

    public Boundary CloneLoop()
    {
        var curves = GetSketchCurves().Select(curve => curve.Clone()).ToList();
        // Only the document and the cloned curves are passed, so holes and the parent link are not
        // taken from this loop.
        return new Boundary(_doc, curves);
    }

    public bool IsOnBoundary(XYZ xyzPoint)
    {
        // Returns true for interior points too, not just points on the edge.
        return IsPointInside(xyzPoint) || IsPointOnCurve(xyzPoint);
    }

    private bool IsPointOnCurve(XYZ xyzPoint)
    {
        var boundaryRtree = GetBoundaryRtree();
        // The small box around the point narrows the index query to nearby curves. Each candidate
        // is then checked by its exact projection distance.
        var pointRectangle = _rTreeHelper.CreateBounds(xyzPoint, 0.001);
        return boundaryRtree.Intersects(pointRectangle).Any(curve => curve.Project(xyzPoint).XYZPoint.DistanceTo(xyzPoint) < _duplicateTolerance);
    }

    public IList<XYZ> GetStartPoints()
    {
        return GetSketchCurves().Select(curve => curve.Curve.GetEndPoint(0)).ToList();
    }

    public void RebuildIndexes()
    {
        ResetBoundaries();
        foreach (var hole in GetChildren())
        {
            hole.ResetBoundaries();
        }
    }

    public bool IsPointInRegion(XYZ point)
    {
        // Points on the outer edge or on any hole's edge count as inside the region, even though a
        // hole's interior does not.
        if (IsPointNearBoundary(point) || GetChildren().Any(hole => hole.IsPointNearBoundary(point)))
        {
            return true;
        }
        // A point is in the region if the outer loop encloses it and no hole does.
        return IsPointEnclosed(point) && !GetChildren().Any(hole => hole.IsPointEnclosed(point));
    }

    private bool IsPointEnclosed(XYZ point)
    {
        return GeomUtils.IsPointInsideBoundaries(point, _boundaryRtree, 11);
    }

    private bool IsPointNearBoundary(XYZ xyzPoint)
    {
        var pointRectangle = _rTreeHelper.CreateBounds(xyzPoint, 0.001);
        return _boundaryRtree.Intersects(pointRectangle).Any(curve => curve.Project(xyzPoint).XYZPoint.DistanceTo(xyzPoint) < _duplicateTolerance);
    }
}
