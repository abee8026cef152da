/*
 * Checks whether a curve, once flattened by GeomUtils.FlatCurve, crosses itself or a given set of
 * lines at a point where the two pieces have different heights. The curve is tessellated, points
 * closer than 1e-6 are merged, and consecutive points become line segments. An R-tree built by the
 * rectangle creator serves as a coarse filter, and only the candidates it returns go through the
 * exact crossing and height test in DoIntersectInPlaneOnDifferentHeight.
 */
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurveSelfIntersectorCheckerNS;

internal  class CurveSelfIntersectorChecker : ICurveSelfIntersectorChecker
{
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    private readonly IRectangleCreator _rectangleCreator;



    public CurveSelfIntersectorChecker(IRTreeXYZComparer rTreeXyzComparer, IRectangleCreator rectangleCreator)
    {
        _rTreeXyzComparer = rTreeXyzComparer;
        _rectangleCreator = rectangleCreator;
    }

    public bool IsCurveSelfIntersectingInPlane(Curve curve)
    {
        // Hermite and NURBS splines are reported as self-intersecting without being tested.
        if (curve is HermiteSpline or NurbSpline)
        {
            return true;
        }
        IList<XYZ> points = curve.Tessellate();
        AreInOnePlane(points.ToList());
        IList<Line> lines = CreateLinesFromPoints(points);
        // Maps each segment to its position in the chain, so the filter below can skip neighbours:
        // segments 3 and 4 share a vertex and are never compared, while 3 and 5 are.
        Dictionary<Line, int> indexDict = lines.Select((s, index) => (s, index)).ToDictionary(x => x.s, x => x.index);
        RTree<Curve> rTreeRectangles = _rectangleCreator.GetFlatTree(lines.Cast<Curve>().ToList());
        foreach (Line line in lines)
        {
            Rectangle flatRectangle = _rectangleCreator.GetFlatRectangle(line);
            // A segment counts as self-intersecting only if the candidate is not the segment
            // itself, not its direct neighbour by index, and passes the exact crossing-and-height
            // test.
            if (rTreeRectangles.Intersects(flatRectangle).OfType<Line>().Where(x => x != line).Where(x=>(Math.Abs(indexDict[x]-indexDict[line]))!= 1).Where(x=>DoIntersectInPlaneOnDifferentHeight(line, x)).Any())
            {
                return true;
            }
        }
        return false;
    }

    private bool AreInOnePlane(List<XYZ> points)
    {
        if  (points.Count < 3)
        {
            return true;
        }
        XYZ zeroPoint = points[0];
        XYZ firstDirection = (points[2] - points[1]).Normalize();
        XYZ secondDirection = XYZ.Zero;
        foreach (XYZ point in points.GetRange(3,points.Count-3))
        {
            XYZ direction = (point - zeroPoint).Normalize();
            if (!direction.IsAlmostEqualTo(firstDirection))
            {
                secondDirection = direction;
                break;
            }
        }
        if (secondDirection.IsZeroLength())
        {
            return true;
        }
        XYZ thirdDirection = firstDirection.CrossProduct(secondDirection).Normalize();
        XYZ fourthDirection = thirdDirection.CrossProduct(firstDirection).Normalize();
        Transform transform = Transform.Identity;
        transform.Origin = zeroPoint;
        transform.BasisX = firstDirection;
        transform.BasisY = fourthDirection;
        transform.BasisZ = thirdDirection;
        return points.All(x => (Math.Abs(transform.Inverse.OfPoint(x).Z) < 1e-6));

    }

    /// <summary>
    /// Returns true when either flattened curve is not a Line. Returns false when the flattened
    /// lines do not cross. Otherwise it compares heights at the crossing, so lines crossing at
    /// equal Z (for example 2.0 and 2.0) give false, while 2.0 and 3.0 give true.
    /// </summary>
    private bool DoIntersectInPlaneOnDifferentHeight(Line firstLine, Line secondLine)
    {
        if (GeomUtils.FlatCurve(firstLine) is not Line flatFirstLine)
        {
            return true;
        }
        if (GeomUtils.FlatCurve(secondLine) is not Line flatSecondLine)
        {
            return true;
        }
        if (flatFirstLine.Intersect(flatSecondLine,out IntersectionResultArray result) != SetComparisonResult.Overlap)
        {
            return false;
        }
        XYZ interPoint = result[0].XYZPoint;
        double firstLineElevation = GetElevation(firstLine, flatFirstLine, interPoint);
        double secondLineElevation = GetElevation(secondLine, flatSecondLine, interPoint);
        return Math.Abs(firstLineElevation - secondLineElevation) > 1.0e-6;
    }

    /// <summary>
    /// Finds where the crossing falls along the flattened line as a fraction of its length, then
    /// reads Z on the original line at that same fraction. For example, at 0.25 along a line rising
    /// from Z=0 to Z=4 this returns 1.0.
    /// </summary>
    private double GetElevation(Line firstLine, Line flatFirstLine, XYZ interPoint)
    {
        double param = flatFirstLine.Project(interPoint).Parameter;
        double normParam = flatFirstLine.ComputeNormalizedParameter(param);
        return firstLine.Evaluate(normParam, true).Z;
    }

    /// <summary>
    /// Unlike the self-intersection check, this one skips no neighbours. Any segment of the
    /// tessellated curve that meets an existing line at a different height makes the result true.
    /// </summary>
    public bool DoIntersectAnyCurveInPlane(Curve curve,IList<Line> existedLines)
    {

        IList<XYZ> points = curve.Tessellate();

        IList<Line> lines = CreateLinesFromPoints(points);
        RTree<Curve> rTreeRectangles = _rectangleCreator.GetFlatTree(existedLines.Cast<Curve>().ToList());
        foreach (Line line in lines)
        {
            Rectangle flatRectangle = _rectangleCreator.GetFlatRectangle(line);
            if (rTreeRectangles.Intersects(flatRectangle).Where(x => x !=line).Where(x => DoIntersectInPlaneOnDifferentHeight(line, x as Line)).Any())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// With n distinct points this gives n-1 chained segments. With fewer than two points it gives
    /// an empty list, and both callers then return false.
    /// </summary>
    private IList<Line> CreateLinesFromPoints(IList<XYZ> points)
    {
        var tolerance = 1.0E-06;
        IList<XYZ> pointsTemp = _rTreeXyzComparer.InitialiseAndDistinct(points, tolerance, true);
        List<Line> lines = new List<Line>();
        for (int i = 0; i < pointsTemp.Count - 1; i+= 1)
        {
            // The loop count and the segments both come from the de-duplicated list.
            lines.Add(Line.CreateBound(pointsTemp[i], pointsTemp[i + 1]));
        }
        return lines;
    }
}
