/*
 * Finds a point where two Revit curves meet by looking up two `Curve.Intersect` overloads through
 * reflection, one after the other, and falling back to a geometric test. `TryGetIntersectionPoint`
 * runs the first lookup, then the second, and turns any exception into false. If Revit reports an
 * intersection but gives no usable point, or if the fallback test succeeds, the point returned is
 * the start of the second curve, not a computed crossing. The fallback first compares boxes built
 * from tessellated points, then accepts only curves whose endpoints lie within 1e-5 of each other.
 * Every method is static and works only on its arguments.
 */
using Autodesk.Revit.DB;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Linq;

namespace prjNumberArray
{
    public static class CurveIntersectionUtil
    {
        /// <summary>
        /// Основной метод проверки и получения точки пересечения
        /// </summary>
        public static bool TryGetIntersectionPoint(Curve l1, Curve l2, ref XYZ p)
        {
            // The point is cleared first, so a failed or throwing lookup leaves the caller with
            // null.
            p = null;

            // An exception in the first lookup skips the second one too, since both share this
            // single try block.
            try
            {
                // Метод 1: Использование Intersect()
                if (TryIntersectUsingIntersect(l1, l2, out p))
                    return true;

                // Метод 2: Intersect с выходным массивом результатов
                if (TryIntersectWithResultArray(l1, l2, out p))
                    return true;
            }
            catch
            {
                // В случае ошибки возвращаем false
            }

            return false;
        }

        /// <summary>
        /// Метод 1: Использование Curve.Intersect()
        /// </summary>
        private static bool TryIntersectUsingIntersect(Curve line1, Curve line2, out XYZ intersection)
        {
            intersection = null;

            // Ищем метод Intersect через рефлексию
            Type curveType = typeof(Curve);
            // `GetMethod` matches the parameter types exactly: the second parameter must be
            // declared as object, otherwise null comes back and this lookup returns false.
            var intersectMethod = curveType.GetMethod("Intersect",
                new Type[] { typeof(Curve), typeof(object) });

            if (intersectMethod != null)
            {
                // Получаем CurveLineIntersectResultType
                Type resultType = curveType.Assembly.GetType("Autodesk.Revit.DB.CurveLineIntersectResultType");
                if (resultType != null)
                {
                    // Вызываем Intersect через рефлексию
                    object resultTypeValue = Enum.Parse(resultType, "FullIntersection");
                    object result = intersectMethod.Invoke(line1, new object[] { line2, resultTypeValue });

                    if (result != null)
                    {
                        // Пробуем получить точки пересечения
                        var getPointsMethod = result.GetType().GetMethod("GetIntersectionPoints");
                        if (getPointsMethod != null)
                        {
                            object points = getPointsMethod.Invoke(result, null);
                            if (points is System.Collections.IEnumerable enumerable)
                            {
                                // Only the first item is used; an empty sequence falls through to
                                // the `ParameterInfo` check below.
                                foreach (var point in enumerable)
                                {
                                    intersection = (XYZ)point;
                                    return true;
                                }
                            }
                        }

                        // Пробуем получить одну точку
                        var getPointMethod = result.GetType().GetProperty("ParameterInfo");
                        if (getPointMethod != null)
                        {
                            // The property value's `ToString()` text is matched against the fixed
                            // names in `IsIntersecting`.
                            string resultStr = getPointMethod.GetValue(result)?.ToString();
                            if (IsIntersecting(resultStr))
                            {
                                // Берем начальную точку второй кривой
                                intersection = line2.GetEndPoint(0);
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Метод 2: Intersect с выходным массивом результатов
        /// </summary>
        private static bool TryIntersectWithResultArray(Curve line1, Curve line2, out XYZ intersection)
        {
            intersection = null;

            Type curveType = typeof(Curve);
            // The second parameter is matched as a by-ref IntersectionResultArray, so an out-style
            // overload is required.
            var intersectMethod = curveType.GetMethod("Intersect",
                new Type[] { typeof(Curve), typeof(IntersectionResultArray).MakeByRefType() });

            if (intersectMethod == null)
                return false;

            // `args[1]` starts as null; reflection writes the by-ref output back into the array,
            // so the results are read from there after `Invoke`.
            object[] args = new object[] { line2, null };
            intersectMethod.Invoke(line1, args);
            object results = args[1];

            // With no result array, the analytic check decides, and a success reports the second
            // curve's start point.
            if (results == null)
            {
                // Результатов нет: проверяем пересечение через расчет
                bool canIntersect = CheckIntersectionAnalytically(line1, line2);
                if (canIntersect)
                    intersection = line2.GetEndPoint(0);
                return canIntersect;
            }

            // The property name comes from `ResourceStrings.dj`; if no such property exists,
            // control goes to the analytic check below.
            var sizeProperty = results.GetType().GetProperty(ResourceStrings.dj(1772142525));
            if (sizeProperty != null)
            {
                int count = Conversions.ToInteger(sizeProperty.GetValue(results));
                if (count > 0)
                {
                    // Берем первый результат
                    var itemMethod = results.GetType().GetMethod(ResourceStrings.dj(1772142504));
                    // The first result is fetched by index 0, through a method whose name comes
                    // from `ResourceStrings.dj`.
                    object firstResult = itemMethod.Invoke(results, new object[] { 0 });
                    var pointProperty = firstResult.GetType().GetProperty(ResourceStrings.dj(1772142483));
                    if (pointProperty != null)
                        intersection = (XYZ)pointProperty.GetValue(firstResult);
                    // True is returned once the count is positive, whether or not a point property
                    // was found and read.
                    return true;
                }
            }

            // Альтернативный подход: проверяем пересечение через расчет
            bool possible = CheckIntersectionAnalytically(line1, line2);
            if (possible)
                intersection = line2.GetEndPoint(0);
            return possible;
        }

        /// <summary>
        /// Аналитическая проверка пересечения
        /// </summary>
        private static bool CheckIntersectionAnalytically(Curve line1, Curve line2)
        {
            BoundingBoxXYZ bb1 = GetBoundingBox(line1);
            BoundingBoxXYZ bb2 = GetBoundingBox(line2);

            // A box is null only when tessellation gave no points.
            if ((bb1 == null) || (bb2 == null))
                return false;

            // Проверка пересечения bounding boxes
            if (!AreBoundingBoxesIntersecting(bb1, bb2))
                return false;

            // Проверка общих концевых точек
            return CanTheseLinesIntersect(line1, line2);
        }

        /// <summary>
        /// Получить bounding box кривой
        /// </summary>
        private static BoundingBoxXYZ GetBoundingBox(Curve curve)
        {
            // The box spans only the tessellated sample points, which all lie on the curve.
            var tessellatedPoints = curve.Tessellate();
            if ((tessellatedPoints is null) || tessellatedPoints.Count == 0)
                return null;

            // The extremes start at the first point, so the loop can only widen them.
            double minX = tessellatedPoints[0].X, maxX = tessellatedPoints[0].X;
            double minY = tessellatedPoints[0].Y, maxY = tessellatedPoints[0].Y;
            double minZ = tessellatedPoints[0].Z, maxZ = tessellatedPoints[0].Z;

            foreach (var point in tessellatedPoints)
            {
                if (point.X < minX) minX = point.X;
                if (point.X > maxX) maxX = point.X;
                if (point.Y < minY) minY = point.Y;
                if (point.Y > maxY) maxY = point.Y;
                if (point.Z < minZ) minZ = point.Z;
                if (point.Z > maxZ) maxZ = point.Z;
            }

            return new BoundingBoxXYZ
            {
                Min = new XYZ(minX, minY, minZ),
                Max = new XYZ(maxX, maxY, maxZ)
            };
        }

        /// <summary>
        /// Проверка пересечения bounding boxes
        /// </summary>
        private static bool AreBoundingBoxesIntersecting(BoundingBoxXYZ bb1, BoundingBoxXYZ bb2)
        {
            // Two boxes overlap when no axis separates them. The comparisons are strict, so boxes
            // that only touch count: bb1.Max.X = 5 and bb2.Min.X = 5 passes on X.
            return !((bb1.Max.X < bb2.Min.X) || (bb1.Min.X > bb2.Max.X)) &&
                   !((bb1.Max.Y < bb2.Min.Y) || (bb1.Min.Y > bb2.Max.Y)) &&
                   !((bb1.Max.Z < bb2.Min.Z) || (bb1.Min.Z > bb2.Max.Z));
        }

        /// <summary>
        /// Проверка, могут ли линии пересекаться
        /// </summary>
        private static bool CanTheseLinesIntersect(Curve line1, Curve line2)
        {
            // Получаем концевые точки
            XYZ[] points1 = new XYZ[] { line1.GetEndPoint(0), line1.GetEndPoint(1) };
            XYZ[] points2 = new XYZ[] { line2.GetEndPoint(0), line2.GetEndPoint(1) };

            // Проверяем наличие общих концевых точек (достаточное но не необходимое условие)
            double epsilon = 1e-5;
            // All four endpoint pairs are compared. For example, (0,0,0) and (0,0,0.000001) are
            // 1e-6 apart, below 1e-5, so the result is true. Two lines crossing at their middles
            // return false.
            foreach (var p1 in points1)
            {
                foreach (var p2 in points2)
                {
                    if (p1.DistanceTo(p2) < epsilon)
                        return true;
                }
            }

            // Нет общих концевых точек
            return false;
        }

        /// <summary>
        /// Проверка, что строка указывает на пересечение
        /// </summary>
        private static bool IsIntersecting(string resultType)
        {
            if (string.IsNullOrEmpty(resultType))
                return false;

            // The match is exact and case-sensitive; for example, "fullintersection" gives false.
            return resultType == "FullIntersection" ||
                   resultType == "Intersecting" ||
                   resultType == "end" ||
                   resultType == "start" ||
                   resultType == "endPoint";
        }
    }
}
