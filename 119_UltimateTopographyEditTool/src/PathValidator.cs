using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class PathValidator : ILineFilter
{
    private readonly ISpatialIndexer _spatialIndexer;

    public PathValidator(ISpatialIndexer spatialIndexer)
    {
        _spatialIndexer = spatialIndexer;
    }

    private void SplitLines(List<SplitLine2> lines)
    {
    }

    /// <summary>
    /// Góc giữa hai vector trong khoảng từ 0 đến 2π
    /// </summary>
    private double GetAngle(XYZ first, XYZ second)
    {
        // Acos gives 0 to π; the sign of the Z cross product maps it to a counter-clockwise angle
        // from 0 to 2π.
        double angle = GetAngleBetween(first, second);
        double fullAngle = ToFullAngle(angle, first, second);
        if (fullAngle < 0d)
        {
            fullAngle = 0d;
        }
        if (fullAngle > 2 * Math.PI)
        {
            fullAngle -= 2 * Math.PI;
        }
        return fullAngle;
    }

    private double ToFullAngle(double angle, XYZ first, XYZ second)
    {
        switch (Math.Sign(first.CrossProduct(second).Z))
        {
            case 1:
                return angle;
            case 0:
                return angle;
            case -1:
                return 2 * Math.PI - angle;
            default:
                throw new Exception();
        }
    }

    private double GetAngleBetween(XYZ first, XYZ second)
    {
        // A zero-length vector gives division by zero, and Acos then returns NaN.
        return Math.Acos(first.DotProduct(second) / (first.GetLength() * second.GetLength()));
    }

    /// <summary>
    /// Kiểm tra đoạn thẳng từ origin tới target có bị curve nào cắt ngang hay không
    /// </summary>
    private bool IsVisible(XYZ target, XYZ origin, RTree<Curve> curves)
    {
        Line line = Line.CreateBound(origin, target);
        Rectangle bounds = _spatialIndexer.CreateBounds(line, null);

        // The R-tree only narrows the search to curves whose bounds overlap the line's bounds;
        // exact hits come from the intersection call.
        foreach (Curve curve in curves.Intersects(bounds).ToList())
        {
            IList<XYZ> points = CurveIntersectionExtensions.IntersectCurves(line, curve);
            if (points.Any())
            {
                foreach (XYZ point in points)
                {
                    // Touching a curve at the target itself, within 1e-05, still counts as
                    // visible; any other hit blocks the line.
                    if (!(point.DistanceTo(target) < 1e-05))
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }
}
