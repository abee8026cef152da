/*
 * Finds, for each input point, the Z at which the given curves cross the vertical through it.
 * Elevate pads the curves' tessellated Z range and, for each point, builds a vertical line over
 * that range at the point's XY. It takes candidate curves from an R-tree query around that line
 * and keeps only those that actually meet it. Results line up with the input points by index, with
 * null where no curve crosses.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsToCurveElevatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsToCurveElevatorNS
{
    internal class PointsToCurveElevator : IPointsToCurveElevator
    {
        private readonly IRectangleCreator _rectangleCreator;

        public PointsToCurveElevator(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public IList<double?> Elevate(IList<XYZ> points, IList<Curve> curves)
        {
            if (!curves.Any())
            {
                // With no curves every point gets null, and the count still matches the input.
                return points.Select(s => (double?)null).ToList();
            }

            var curvePoints = GetCurvePoints(curves);
            // Padding by 1e-7 keeps the lowest and highest vertices strictly inside the test line:
            // curves spanning Z 10 to 12 give a line from 9.9999999 to 12.0000001.
            var minElevation = curvePoints.Min(s => s.Z) - 1e-7;
            var maxElevation = curvePoints.Max(s => s.Z) + 1e-7;

            var tree = _rectangleCreator.GetTree(curves);

            var result = points
                .Select(s => ElevatePoint(tree, minElevation, maxElevation, s))
                .ToList();

            return result;
        }

        private double? ElevatePoint(RTree<Curve> tree, double minElevation, double maxElevation, XYZ point)
        {
            var testLine = CreateTestLine(point, minElevation, maxElevation);
            var rectangle = _rectangleCreator.GetRectangle(testLine);
            // When several curves cross the vertical, the hit nearest the original point wins: a
            // point at Z 0 with hits at Z 10 and 12 gets 10.
            var closestPoint = tree.Intersects(rectangle)
                .Select(s => GetClosestPoint(s, testLine))
                .Where(x => x != null)
                .OrderBy(x => x.DistanceTo(point))
                .FirstOrDefault();

            return closestPoint?.Z;
        }

        private XYZ GetClosestPoint(Curve curve, Curve testLine)
        {
            IList<ClosestPointsPairBetweenTwoCurves> closestPoints = new List<ClosestPointsPairBetweenTwoCurves>();

            curve.ComputeClosestPoints(testLine, true, true, false, out closestPoints);
            if (!closestPoints.Any())
            {
                return null;
            }

            var result = closestPoints.FirstOrDefault();
            // Only the first pair is checked, and it counts only if its two points coincide within
            // Revit's default tolerance, so curves that merely pass near the test line are
            // ignored.
            if (result == null || !result.XYZPointOnFirstCurve.IsAlmostEqualTo(result.XYZPointOnSecondCurve))
            {
                return null;
            }

            return result.XYZPointOnFirstCurve;
        }

        private Curve CreateTestLine(XYZ point, double minElevation, double maxElevation)
        {
            var bottomPoint = GeomUtils.SetElevation(point, minElevation);
            var topPoint = GeomUtils.SetElevation(point, maxElevation);

            return Line.CreateBound(bottomPoint, topPoint);
        }

        private IList<XYZ> GetCurvePoints(IList<Curve> curves)
        {
            return curves.SelectMany(s => s.Tessellate()).ToList();
        }
    }
}
