/*
 * Keeps the points that lie inside a closed boundary of curves or on one of its curves. The curves
 * are indexed once per call in an R-tree. Each point is first checked against the nearby curves
 * that the tree returns, and only if it is not on one of them is it tested for being inside. The
 * elevation variant moves the points to the curves' height before testing and returns the original
 * points.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS
{
    internal class IsPointInsideDefiner : IIsPointInsideDefiner
    {
        private readonly IRectangleCreator _rectangleCreator;

        public IsPointInsideDefiner(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public IList<XYZ> GetPointsInsideOrOnBorder(IList<XYZ> points, IList<Curve> curves)
        {
            RTree<Curve> rTree = _rectangleCreator.GetTree(curves, ConstantTable.GetDouble(14));
            return points.Where(x => IsInsideOrOnBorder(x, rTree)).ToList();
        }

        public IList<XYZ> GetPointsInsideOrOnBorderWithPointChangeElevation(IList<XYZ> points, IList<Curve> curves)
        {
            // With no curves there is nothing to test against, so every point is returned in a new
            // list.
            if (!curves.Any())
                return points.ToList();

            Curve firstCurve = curves.FirstOrDefault();
            // After the Any check, the first element is null only if the list holds a null entry,
            // and then a fixed table elevation is used.
            double elevation = firstCurve is null
                ? ConstantTable.GetDouble(4)
                : firstCurve.GetEndPoint(0).Z;

            // Each key is a copy of the point moved to the curves' elevation, and its value is the
            // original point.
            Dictionary<XYZ, XYZ> dict = points.ToDictionary(x => GeomUtils.SetElevation(x, elevation), x => x);
            List<XYZ> elevatedPoints = dict.Select(s => s.Key).ToList();

            // The filter returns the same key objects it was given, so each kept point can be
            // looked up to recover its original elevation.
            return GetPointsInsideOrOnBorder(elevatedPoints, curves).Select(s => dict[s]).ToList();
        }

        private bool IsInsideOrOnBorder(XYZ point, RTree<Curve> curvesTree)
        {
            if (IsPointLieOnBorder(point, curvesTree))
                return true;

            return IsPointsInsideBorders(point, curvesTree);
        }

        private bool IsPointsInsideBorders(XYZ point, RTree<Curve> curvesTree)
        {
            return GeomUtils.IsPointInsideBoundaries(point, curvesTree, ConstantTable.GetInt(37));
        }

        private bool IsPointLieOnBorder(XYZ point, RTree<Curve> curvesTree)
        {
            Rectangle rectangle = _rectangleCreator.GetRectangle(point, ConstantTable.GetDouble(10));
            // The rectangle query only narrows the candidate curves, and each candidate is then
            // checked exactly by projection.
            return curvesTree.Intersects(rectangle).Any(x => IsPointOnCurve(x, point));
        }

        private static bool IsPointOnCurve(Curve curve, XYZ point)
        {
            // Any exception from the projection counts as the point not lying on that curve.
            try
            {
                IntersectionResult projection = curve.Project(point);
                if (projection is null)
                    return false;

                return projection.XYZPoint.DistanceTo(point) < ConstantTable.GetDouble(67);
            }
            catch
            {
                return false;
            }
        }
    }
}
