/*
 * Builds fillet arcs from the control points held by ProjectionDirectContext, using
 * ProjectionDirectContext.Radius as the radius. CreateArcsWithFixedRadius filters the points and
 * joins the last three with bound lines. For each pair of neighbouring lines, it shifts both lines
 * toward each other and takes the intersection of the shifted lines as the arc centre. It then
 * projects that centre back onto each line to get the tangent points. IsPointLeftOfLine chooses
 * the side each line is shifted to. When a corner fails at any geometric step, that corner is
 * skipped instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using VelveRa.DirectContext;
using VelveRa.Extensions;

namespace VelveRa.Curves
{
    public static class CurvesCreation
    {
        /// <summary>
        /// Two consecutive points closer than this distance produce no line.
        /// </summary>
        static double minLength = 0.0026;


        #region Направленный Гермон

        // Функция для определения, лежит ли точка слева от линии
        static bool IsPointLeftOfLine(Line line, XYZ point)
        {
            // Координаты концевых точек линии
            double startX = line.GetEndPoint(0).X;
            double startY = line.GetEndPoint(0).Y;
            double endX = line.GetEndPoint(1).X;
            double endY = line.GetEndPoint(1).Y;

            // Коэффициенты уравнения прямой Ax + By + C = 0
            double A = endY - startY;
            // Z is ignored. The test is true when the point lies on the clockwise side of the
            // start-to-end direction, and false on the line or the other side. For (0,0)→(1,0),
            // A=0, B=-1 and C=0, so (0,-1) gives 1 > 0 and returns true, while (0,1) returns
            // false.
            double B = startX - endX;
            double C = endX * startY - startX * endY;

            // Проверка положения точки относительно линии
            return (A * point.X + B * point.Y + C > 0);
        }

        #endregion
        #region Направленный Гермон
        // Метод создания дуг постоянного радиуса
        public static List<Curve> CreateArcsWithFixedRadius(bool singleArc = true)
        {
            var controlPoints = ProjectionDirectContext.Instance.ControlPoints;
            // A null or empty control-point collection returns an empty list.
            if (controlPoints == null || !CollectionUtils.HasItems(controlPoints)) { return new List<Curve>(); }

            // Удаляем близколежащие точки и массив должен быть не менее трех
            List<XYZ> points = ProjectionDirectContext.Instance.ControlPoints.DistinctXYZ(9)
                                                                             .Select(x => x.AlignWithPlane()).ToList();
            if (points.Count < 3) { return new List<Curve>(); }

            // Дуга строится только между последними тремя точками
            if (singleArc)
                points = points.Skip(Math.Max(0, (points.Count) - 3)).ToList();
            else
                return new List<Curve>();

            // Создаем массив линий между соседними точками
            var linesCount = new List<Line>();
            // With singleArc false the method has already returned, so at most three points reach
            // this loop, giving at most two lines and one arc. A segment shorter than minLength,
            // or one rejected by Line.CreateBound, is dropped.
            for (int i = 0; i < points.Count - 1; i++)
            {
                if (points[i].DistanceTo(points[i + 1]) >= minLength)
                {
                    try
                    {
                        linesCount.Add(Line.CreateBound(points[i], points[i + 1]));
                    }
                    catch { }
                }
            }

            var output = new List<Curve>();

            // Создаем дуги между соседними линиями
            for (int i = 0; i < linesCount.Count - 1; i++)
            {
                // Получаем направление нормали линий
                XYZ direction = linesCount[i].Direction.CrossProduct(XYZ.BasisZ);
                // Crossing a line's direction with BasisZ gives its clockwise normal. Each normal
                // is flipped unless it already points toward the far end of the other line, so
                // both shifts move into the corner.
                XYZ direction2 = linesCount[i + 1].Direction.CrossProduct(XYZ.BasisZ);
                if (!IsPointLeftOfLine(linesCount[i], linesCount[i + 1].GetEndPoint(1)))
                    direction = direction.Negate();
                if (!IsPointLeftOfLine(linesCount[i + 1], linesCount[i].GetEndPoint(0)))
                    direction2 = direction2.Negate();

                // Both shifted lines stay bound, so a radius too large for the segment lengths
                // gives no intersection and the corner is skipped.
                var curve = linesCount[i].CreateTransformed(Transform.CreateTranslation(direction * ProjectionDirectContext.Radius));
                var curve2 = linesCount[i + 1].CreateTransformed(Transform.CreateTranslation(direction2 * ProjectionDirectContext.Radius));

                SetComparisonResult result = curve.Intersect(curve2, out IntersectionResultArray results);
                if (result != SetComparisonResult.Overlap) { continue; }

                // Worked case with radius r below 10: points (0,0), (10,0) and (10,10) give
                // shifted lines y=r and x=10-r and centre (10-r, r). Projecting back gives tangent
                // points (10-r, 0) and (10, r).
                XYZ centralPoint = results.Cast<IntersectionResult>().First().XYZPoint;
                result = linesCount[i].Intersect(Line.CreateUnbound(centralPoint, direction.Negate()), out results);
                if (result != SetComparisonResult.Overlap) { continue; }
                XYZ point1 = results.Cast<IntersectionResult>().First().XYZPoint;
                result = linesCount[i + 1].Intersect(Line.CreateUnbound(centralPoint, direction2.Negate()), out results);
                if (result != SetComparisonResult.Overlap) { continue; }
                XYZ point2 = results.Cast<IntersectionResult>().First().XYZPoint;

                XYZ middlePoint = point1.Add(point2).Multiply(0.5);
                // The third point lies at distance Radius from the centre toward the midpoint of
                // the tangent points, so it is on the arc between them. In the example above it is
                // (10-r+0.707r, r-0.707r).
                XYZ additional = centralPoint + (middlePoint.Subtract(centralPoint).Normalize() * ProjectionDirectContext.Radius);

                try
                {
                    // Arc.Create takes both end points and a point on the arc; an exception drops
                    // only this arc.
                    var arc = Arc.Create(point1, point2, additional);
                    output.Add(arc);
                }
                catch (Exception) { }
            }

            return output;
        }
        #endregion
    }
}
