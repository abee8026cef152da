/*
 * Filters points down to those lying inside or on a boundary made of curves. Each call indexes the
 * curves once into an RTree from the rectangle creator. A point is first tested against the curves
 * whose boxes meet a small rectangle around it, and otherwise by the inside test. The elevation
 * variant compares points at the curves' elevation but returns the original points.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS;

using RTree;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Tools;

/// <inheritdoc />
internal class IsPointInsideDefiner : IIsPointInsideDefiner
{
    private readonly IRectangleCreator _rectangleCreator;

    /// <inheritdoc />
    public IsPointInsideDefiner(IRectangleCreator rectangleCreator)
    {
        _rectangleCreator = rectangleCreator;
    }

    /// <inheritdoc />
    public IList<XYZ> GetPointsInsideOrOnBorder(IList<XYZ> points, IList<Curve> curves)
    {
        // The tree is built once per call and shared by every point test below.
        var rTree = _rectangleCreator.GetTree(curves);
        return points.Where(x => IsInsideOrOnBorder(x, rTree)).ToList();
    }
    
    /// <inheritdoc />
    public IList<XYZ> GetPointsInsideOrOnBorderWithPointChangeElevation(IList<XYZ> points, IList<Curve> curves)
    {
        // With no curves there is no boundary, so every point is returned in a new list without
        // filtering.
        if (!curves.Any()) return points.ToList();
        var firstCurve = curves.FirstOrDefault();

        // Points are compared at the Z of the first curve's start point; a null first element
        // gives 0.
        var elevation = firstCurve == null ? 0 : firstCurve.GetEndPoint(0).Z;

        // Each re-elevated point maps back to its input point, so the result keeps the original
        // elevations; two inputs giving equal keys make ToDictionary throw.
        var dict = points.ToDictionary(x => x.SetElevation(elevation), x => x);

        var state = dict.Select(s => s.Key).ToList();

        return GetPointsInsideOrOnBorder(state, curves).Select(s => dict[s]).ToList();
    }

    private bool IsInsideOrOnBorder(XYZ point, RTree<Curve> curvesTree)
    {
        // The border check runs first, so a point on a curve counts as included whatever the
        // inside test would report.
        if (IsPointLieOnBorder(point, curvesTree)) return true;

        return IsPointsInsideBorders(point, curvesTree);
    }

    private bool IsPointsInsideBorders(XYZ point, RTree<Curve> curvesTree)
    {
        return point.IsPointInsideBoundaries(curvesTree);
    }

    private bool IsPointLieOnBorder(XYZ point, RTree<Curve> curvesTree)
    {
        var rectangle = _rectangleCreator.GetRectangle(point);

        // Only curves whose tree boxes meet the point's rectangle are projected. A point is on the
        // border when its projection lies closer than 0.000001, and a curve whose projection
        // throws counts as not touching.
        return curvesTree.Intersects(rectangle)
            .Any(x =>
            {
                try
                {
                    var project = x.Project(point);
                    return project != null && project.XYZPoint.DistanceTo(point) < 0.000001;
                }
                catch
                {
                    return false;
                }
            });
    }
}
