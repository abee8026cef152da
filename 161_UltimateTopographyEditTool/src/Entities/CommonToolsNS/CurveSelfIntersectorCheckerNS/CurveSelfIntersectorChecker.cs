/*
 * Checks whether a tessellated curve crosses itself, or crosses a set of existing lines, when seen
 * in plan at points where the two segments have different heights. Each curve is tessellated and
 * near-duplicate points are removed. Consecutive points are then joined into line segments. The
 * rectangle creator builds a flat tree of segment bounds so that only segments with overlapping
 * rectangles go to the exact flattened-intersection and elevation test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurveSelfIntersectorCheckerNS;

internal class CurveSelfIntersectorChecker(
    XYZComparerNS.IRTreeXYZComparer rTreeXyzComparer,
    RectangleCreatorNS.IRectangleCreator rectangleCreator)
    : ICurveSelfIntersectorChecker
{
    private readonly XYZComparerNS.IRTreeXYZComparer _rTreeXyzComparer = rTreeXyzComparer;
    private readonly RectangleCreatorNS.IRectangleCreator _rectangleCreator = rectangleCreator;

    public bool IsCurveSelfIntersectingInPlane(Curve curve)
    {
        // Only Hermite and NURBS splines are tested. Every other curve type is reported as not
        // self-intersecting.
        if (curve is not HermiteSpline && curve is not NurbSpline) return false;
        var points = curve.Tessellate();
        AreInOnePlane(points.ToList());

        var lines = CreateLinesFromPoints(points);
        // Segment index is kept so that neighbouring segments, which always share an endpoint, can
        // be told apart from real crossings.
        var indexDict = lines.Select((s, index) => (s, index)).ToDictionary(x => x.s, x => x.index);

        var tree = _rectangleCreator.GetFlatTree(lines.Cast<Curve>().ToList());
        foreach (var line in lines)
        {
            var rect = _rectangleCreator.GetFlatRectangle(line);
            var mainIndex = indexDict[line];
            // A candidate counts only if it is not this segment, not its direct neighbour (index
            // difference of one), and crosses it in plan at a different height.
            if (tree.Intersects(rect).OfType<Line>().Where(x => x != line).Where(x => Math.Abs(indexDict[x] - mainIndex) != 1).Where(x => DoIntersectInPlaneOnDifferentHeight(line, x)).Any()) return true;
        }
        
        return false;
    }

    /// <summary>
    /// Takes the first segment direction as the X axis and the last direction from the first point
    /// that differs from it as a second in-plane direction. It builds a frame from these and
    /// accepts the points when all local Z values are within 0.001; collinear points or fewer than
    /// three points pass.
    /// </summary>
    private bool AreInOnePlane(List<XYZ> points)
    {
        if (points.Count < 3) return true;
        var firstPoint = points[0];
        var normal = Autodesk.Revit.DB.XYZ.Zero;
        var initialDirection = (points[1] - points[0]).Normalize();
        foreach (var point in points.GetRange(2, points.Count - 2))
        {
            var nextDirection = (point - firstPoint).Normalize();
            if (!nextDirection.IsAlmostEqualTo(initialDirection)) normal = nextDirection;
        }
        if (normal.IsZeroLength()) return true;
        
        var transformZ = initialDirection.CrossProduct(normal).Normalize();
        var transformY = transformZ.CrossProduct(initialDirection).Normalize();
        var transform = Transform.Identity;
        transform.Origin = firstPoint;
        transform.BasisX = initialDirection;
        transform.BasisY = transformY;
        transform.BasisZ = transformZ;

        return points.All(x => Math.Abs(transform.Inverse.OfPoint(x).Z) < 0.001);
    }

    /// <summary>
    /// Only a single-point Overlap of the flattened lines counts. Touching at equal height (within
    /// 0.001) is not treated as a crossing.
    /// </summary>
    private bool DoIntersectInPlaneOnDifferentHeight(Line firstLine, Line secondLine)
    {
        var flatFirstLine = GeomUtils.FlatCurve(firstLine) as Line;
        if (flatFirstLine == null) return false;
        var flatSecondLine = GeomUtils.FlatCurve(secondLine) as Line;
        if (flatSecondLine == null) return false;

        var result = flatFirstLine.Intersect(flatSecondLine, out var resultArray);
        if (!result.Equals(SetComparisonResult.Overlap)) return false;
        var interPoint = resultArray[0].XYZPoint;
        var firstLineHeight = GetElevation(firstLine, flatFirstLine, interPoint);
        var secondLineHeight = GetElevation(secondLine, flatSecondLine, interPoint);
        
        return Math.Abs(firstLineHeight - secondLineHeight) > 0.001;
    }

    /// <summary>
    /// Maps the plan intersection to a normalized parameter on the flattened line and evaluates the
    /// 3D line there. For example, a flattened line (0,0,0)-(10,0,0) from a line (0,0,2)-(10,0,4),
    /// with point (5,0,0), gives parameter 0.5 and height 3.
    /// </summary>
    private double GetElevation(Line firstLine, Line flatFirstLine, XYZ interPoint)
    {
        var firstParam = flatFirstLine.Project(interPoint).Parameter;
        var lineFirstParam = flatFirstLine.ComputeNormalizedParameter(firstParam);
        var firstHeight = firstLine.Evaluate(lineFirstParam, true).Z;
        return firstHeight;
    }

    /// <summary>
    /// No neighbour filter is applied here, because the existing lines are a separate set from the
    /// curve's own segments.
    /// </summary>
    public bool DoIntersectAnyCurveInPlane(Curve curve, IList<Line> existedLines)
    {
        var points = curve.Tessellate();
        var lines = CreateLinesFromPoints(points);
        var tree = _rectangleCreator.GetFlatTree(existedLines.Cast<Curve>().ToList());
        foreach (var line in lines)
        {
            var rect = _rectangleCreator.GetFlatRectangle(line);
            if (tree.Intersects(rect).Where(x => x != line).Where(x => DoIntersectInPlaneOnDifferentHeight(line, x as Line)).Any()) return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Points closer than 0.001 are merged first, so no zero-length segment reaches
    /// Line.CreateBound. Fewer than two distinct points give an empty list.
    /// </summary>
    private IList<Line> CreateLinesFromPoints(IList<XYZ> points)
    {
        var distinctPoints = _rTreeXyzComparer.InitialiseAndDistinct(points, 0.001);
        var newLines = new List<Line>();
        for (var i = 0; i < distinctPoints.Count - 1; i += 1)
        {
            newLines.Add(Line.CreateBound(distinctPoints[i], distinctPoints[i + 1]));
        }
        
        return newLines;
        
    }
}
