using Autodesk.Revit.DB;
using RTree;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsToCurveElevatorNS
{
    /// <summary>
    /// Класс, позволяющий определить высоту точек по набору кривых
    /// </summary>
    internal class PointsToCurveElevator : IPointsToCurveElevator
    {
        private readonly IRectangleCreator _rectangleCreator;
        public PointsToCurveElevator(IRectangleCreator rectangleCreator)
        {
            _rectangleCreator = rectangleCreator;
        }

        public IList<double?> Elevate(IList<XYZ> points, IList<Curve> curves)
        {
            // With no curves every point gets null, so the result always has one entry per input
            // point.
            if (!curves.Any())
            {
                return points.Select(s => new double?()).ToList();
            }

            var curvePoints = GetCurvePoints(curves);
            // 300 / 2 is integer division, giving 150; curve Z from 10 to 20 gives a test line
            // from -140 to 170.
            var minElevation = curvePoints.Min(s => s.Z) - 300 / 2;
            var maxElevation = curvePoints.Max(s => s.Z) + 300 / 2;
            // 28 / 2 is integer division, giving 14.
            var tree = _rectangleCreator.GetTree(curves, 28 / 2);

            return points.Select(s => ElevatePoint(tree, minElevation, maxElevation, s)).ToList();
        }
        /// <summary>
        /// Определить высоту точки
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="minElevation"></param>
        /// <param name="maxElevation"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private double? ElevatePoint(RTree<Curve> tree, double minElevation, double maxElevation, XYZ point)
        {
            var testLine = CreateTestLine(point, minElevation, maxElevation);
            var rectangle = _rectangleCreator.GetRectangle(testLine, null);

            // When several curves cross the test line, the hit nearest the original point wins, so
            // that point's own Z affects the choice.
            XYZ elevatedPoint = tree
                .Intersects(rectangle)
                .Select(s => GetClosestPoint(s, testLine))
                .Where(x => x != null)
                .OrderBy(x => x.DistanceTo(point))
                .FirstOrDefault();

            // Null means no curve crosses this point's vertical line.
            if (elevatedPoint == null)
            {
                return new double?();
            }

            return elevatedPoint.Z;
        }
        /// <summary>
        /// Определить ближайшую точку
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="testLine"></param>
        /// <returns></returns>
        private XYZ GetClosestPoint(Curve curve, Curve testLine)
        {
            IList<ClosestPointsPairBetweenTwoCurves> pointsBetween = new List<ClosestPointsPairBetweenTwoCurves>();
            curve.ComputeClosestPoints(testLine, true, true, false, out pointsBetween);

            if (!pointsBetween.Any())
            {
                return null;
            }

            // Only the first pair is used; any further closest pairs are ignored.
            var closestPoint = pointsBetween.FirstOrDefault();

            // A curve that does not meet the test line gives no height.
            if (closestPoint == null || !closestPoint.XYZPointOnFirstCurve.IsAlmostEqualTo(closestPoint.XYZPointOnSecondCurve))
            {
                return null;
            }

            // The point lies on the curve, not on the test line, so its Z is the curve's height.
            return closestPoint.XYZPointOnFirstCurve;
        }
        /// <summary>
        /// Создать вертикальный тестовый отрезок от минимальной до максимальной высоты
        /// </summary>
        /// <param name="point"></param>
        /// <param name="minElevation"></param>
        /// <param name="maxElevation"></param>
        /// <returns></returns>
        private Curve CreateTestLine(XYZ point, double minElevation, double maxElevation)
        {
            var p1 = GeomUtils.SetElevation(point, minElevation);
            var p2 = GeomUtils.SetElevation(point, maxElevation);

            return Line.CreateBound(p1, p2);
        }
        /// <summary>
        /// Получить сооркинаты точек на кривой
        /// </summary>
        /// <param name="curves"></param>
        /// <returns></returns>
        private IList<XYZ> GetCurvePoints(IList<Curve> curves)
        {
            // Tessellated points only give the overall Z range for the test lines.
            return curves.SelectMany(s => s.Tessellate()).ToList();
        }
    }
}
