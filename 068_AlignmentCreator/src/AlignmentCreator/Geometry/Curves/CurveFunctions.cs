using Autodesk.Revit.DB;
using AlignmentCreator.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
namespace AlignmentCreator.Geometry.Curves
{
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Предоставляет методы для работы с вычислениями на геометрической плоскости XY.
    /// </summary>
    public static partial class CurveFunctions
    {

        /// <summary>
        /// ArcsMatch uses this both for the radius difference and for the center distance.
        /// </summary>
        private static double arcTolerance = 0.001;
        /// <summary>
        /// Преобразует набор точек в последовательность дуг окружности и отрезков прямых.
        /// </summary>
        /// <param name="points">Список точек, которые необходимо связать дугами и отрезками.</param>
        /// <returns>
        /// Список объектов типа Curve, представляющих собой объединение дуг и отрезков,
        /// построенных на основе переданных точек.
        /// </returns>
        /// <remarks>
        /// Метод анализирует входной список точек и создает:
        /// 1. Дуги (через Arc.Create) для последовательных точек, лежащих на одной окружности
        /// 2. Отрезки (через Line.CreateBound) в остальных случаях
        /// 
        /// Особенности алгоритма:
        /// - Сохраняет исходный порядок точек в результирующем списке.
        /// - Игнорирует дублирующиеся смежные точки.
        /// - Метод создает дуги только если четыре последовательные точки лежат на одной окружности.
        /// - Когда текущая точка не подходит для построения дуги, но есть активная дуга (currentArc != null),
        ///   то текущая дуга добавляется в результат, и процесс переходит к следующей точки
        /// - Когда текущая точка не подходит для построения дуги и нет активной дуги;
        ///   метод создает прямой отрезок между текущей и следующей точкой
        /// </remarks>
        public static List<Curve> ArcsAndLines(List<XYZ> points)
        {
            // Removes points closer than ShortCurveTolerance to the next one, and changes the
            // caller's list in place. The index does not advance after a removal, so a run of
            // near-duplicates collapses to its first point. The last point is compared with the
            // first, and when they are close it is the first point that is removed: [A, B, C, A']
            // with A' near A becomes [B, C, A'].
            for (int i = 0; i < points.Count;)
            {
                int next = i.Equals(points.Count - 1) ? 0 : i + 1;
                if (points[i].DistanceTo(points[next]) >= GeometrySettings.ShortCurveTolerance) i++;
                else points.RemoveAt(next);
            }
            var retList = new List<Curve>();
            Arc currentArc = null;
            for (int i = 0; i < points.Count - 1; i++)
            {
                bool isSuccessors = false;
                if (i + 3 < points.Count)
                {
                    try
                    {
                        // Both arcs pass through points i and i+1; one ends at i+2 and the other
                        // at i+3. Equal radius and center mean all four points lie on one circle.
                        // If Arc.Create throws, isSuccessors stays false and this step becomes a
                        // line.
                        var arc1 = Arc.Create(points[i], points[i + 2], points[i + 1]);
                        var arc2 = Arc.Create(points[i], points[i + 3], points[i + 1]);
                        isSuccessors = ArcsMatch(arc1, arc2);
                    }
                    catch (Exception)
                    {
                    }
                }

                if (isSuccessors)
                {
                    try
                    {
                        // A running arc keeps its first start point and is rebuilt to end at
                        // points[i+3], so it grows by one point per iteration.
                        var start = currentArc == null ? points[i] : currentArc.GetEndPoint(0);
                        currentArc = Arc.Create(start, points[i + 3], points[i + 1]);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                else
                {
                    // The finished arc ended at points[i+2]. This i++ plus the loop increment
                    // resume at that point, so the next curve starts where the arc ends.
                    if (currentArc != null)
                    {
                        retList.Add(currentArc);
                        currentArc = null;
                        i++;
                    }
                    else
                        retList.Add(Line.CreateBound(points[i], points[i + 1]));
                }
            }
            return retList;
        }

        /// <summary>
        /// Only the radii and the Flat() centers are compared; arc direction and extent are not.
        /// </summary>
        private static bool ArcsMatch(Arc arc1, Arc arc2)
        {
            bool t1 = Math.Abs(arc1.Radius - arc2.Radius) < arcTolerance;
            if (!t1) return false;
            bool t2 = arc1.Center.Flat().DistanceTo(arc2.Center.Flat()) < arcTolerance;
            return t2;
        }
        /// <summary>
        /// Сортирует кривые для обеспечения последовательности и непрерывности соединения.
        /// <para/>
        /// Метод работает как пузырьковая сортировка путем итерации, но такая что:
        /// - Начальное значение внешнего цикла зафиксировано на 0
        /// - Сортировка выполняется путем поиска совпадений с концом текущей кривой.
        /// - Если конечная точка текущей кривой совпадает с начальной точкой последующей кривой,
        /// то последующая кривая перемещается на место текущей.
        /// - Если конечная точка текущей кривой совпадает с конечной точкой последующей кривой,
        /// то последующая кривая разворачивается и перемещается на место текущей
        /// - Если для первой кривой не найдено продолжения, она однократно разворачивается,
        /// чтобы найти совпадение с другого ее конца.
        /// 
        /// Точность сравнения точек устанавливается в 1/16 дюйма.
        /// </summary>
        /// <param name="curves">Список кривых, которые нужно упорядочить</param>
        /// <returns>Упорядоченный список кривых, где каждая кривая непрерывно соединена со следующей</returns>
        public static List<Curve> SortCurvesContiguous(List<Curve> curves)
        {
            // Empty or single-curve input is returned as the same list instance.
            if (curves.Count.Equals(0) || curves.Count.Equals(1)) return curves;
            try
            {
                // This is 1/16 inch in feet, Revit's internal length unit: 1 / 12 / 16 ≈ 0.0052.
                var tolerence = (1d / 12d) / 16d;
                var firstReversed = false;
                // Reorders in place. For each curve, the first later curve whose start lies at
                // this curve's end is moved to i + 1. Failing that, the first later curve whose
                // end lies there is reversed and moved to i + 1. When nothing matches for i > 0,
                // the rest keeps its order.
                for (int i = 0; i < curves.Count; i++)
                {
                    var found = false;
                    var iEndPoint = curves[i].GetEndPoint(1);
                    for (var j = i + 1; j < curves.Count; j++)
                    {
                        var jEndPoint = curves[j].GetEndPoint(0);
                        XYZ vector = jEndPoint - iEndPoint;
                        double distance = vector.GetLength();
                        if (tolerence > distance)
                        {
                            if (i + 1 != j)
                            {
                                Curve tmp = curves[i + 1];
                                curves[i + 1] = curves[j];
                                curves[j] = tmp;
                            }

                            found = true;
                            break;
                        }

                        jEndPoint = curves[j].GetEndPoint(1);
                        vector = jEndPoint - iEndPoint;
                        distance = vector.GetLength();
                        if (tolerence > distance)
                        {
                            if (i + 1 == j)
                                curves[i + 1] = curves[j].CreateReversed();
                            else
                            {
                                Curve tmp = curves[i + 1];
                                curves[i + 1] = curves[j].CreateReversed();
                                curves[j] = tmp;
                            }

                            found = true;
                            break;
                        }
                    }

                    // Only the first curve gets a second try from its other end. i-- reruns index
                    // 0, and firstReversed limits this to one retry.
                    if (i.Equals(0))
                    {
                        if (!found && !firstReversed)
                        {
                            curves[i] = curves[i].CreateReversed();
                            firstReversed = true;
                            i--;
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }

            // After an exception the list comes back reordered only as far as the loop got.
            return curves;
        }

        /// <summary>
        /// Валидирует указанные кривые и возвращает список циклических контуров
        /// </summary>
        /// <param name="sourceCurves">Исходные кривые для валидации</param>
        /// <param name="ignoreCurveDirection">Признак того, что порядок кривых в контуре не влияет на его возвращаемые свойства (default = False)</param>
        /// <param name="tolerance">Точность выравнивания координат конца и начала кривых</param>
        /// <returns>Список циклических контуров</returns>
        public static IEnumerable<CurveLoop> CreateCurveLoops(
            IList<Curve> sourceCurves,
            bool ignoreCurveDirection = default,
            double? tolerance = default)
        {
            // The default gap between curve ends is 0.0625 length units.
            if (tolerance == null) tolerance = 1 / 16d;
            // This is an iterator: nothing runs until the result is enumerated, and each loop is
            // built only when it is requested.
            if (!sourceCurves.Any()) yield break;
            // Works on a copy, so sourceCurves is left unchanged. Curves are consumed as they join
            // loops.
            var curves = new List<Curve>(sourceCurves);
            while (true)
            {
                IList<Curve> curveLoop = null;

                while (true)
                {
                    if (curveLoop == null)
                    {
                        if (!curves.Any()) yield break;
                        // Each loop starts from the first curve not yet used.
                        curveLoop = new List<Curve>() { curves.First() };
                        curves.RemoveAt(0);
                    }

                    // The chain grows by one curve per call until no remaining curve touches
                    // either of its ends.
                    if (!AppendConnectedCurves(curves, curveLoop, ignoreCurveDirection, (double)tolerance)) break;
                }

                yield return CurveLoop.Create(curveLoop);
            }
        }

        /// <summary>
        /// Attaches at most one curve, the first in list order that touches the chain, and removes
        /// it from curves. The checks run in this order: chain end to curve start, then chain start
        /// to curve end. Only with ignoreDirection do reversed curves follow, first at the chain
        /// start and then at its end. Returns false for a null or empty chain.
        /// </summary>
        private static bool AppendConnectedCurves(
            IList<Curve> curves,
            IList<Curve> chain,
            bool ignoreDirection,
            double tolerance)
        {
            if (chain?.Any() != true) return false;

            Curve curve;
            double distance;
            var firstCurve = chain.FirstOrDefault();
            var lastCurve = chain.LastOrDefault();

            for (var i = 0; i < curves.Count; i++)
            {
                curve = curves[i];
                distance = lastCurve.GetEndPoint(1).DistanceTo(curve.GetEndPoint(0));
                if (distance < tolerance)
                {
                    chain.Add(curve);
                    curves.Remove(curve);
                    return true;
                }

                distance = firstCurve.GetEndPoint(0).DistanceTo(curve.GetEndPoint(1));
                if (distance < tolerance)
                {
                    chain.Insert(0, curve);
                    curves.Remove(curve);
                    return true;
                }

                if (!ignoreDirection) continue;
                distance = firstCurve.GetEndPoint(0).DistanceTo(curve.GetEndPoint(0));
                if (distance < tolerance)
                {
                    chain.Insert(0, curve.CreateReversed());
                    curves.Remove(curve);
                    return true;
                }

                distance = lastCurve.GetEndPoint(1).DistanceTo(curve.GetEndPoint(1));
                if (distance < tolerance)
                {
                    chain.Add(curve.CreateReversed());
                    curves.Remove(curve);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Сравнивает два набора кривых и находит различия
        /// </summary>
        /// <param name="sourceCurves">Исходный набор кривых</param>
        /// <param name="targetCurves">Целевой набор кривых для сравнения</param>
        /// <returns>Список кривых из target_curves, которых нет в source_curves</returns>
        public static List<Curve> FindUniqueCurves(
            IEnumerable<Curve> sourceCurves,
            IEnumerable<Curve> targetCurves)
        {
            // An empty target gives an empty list; an empty source returns every target curve.
            if(!targetCurves.Any()) return new List<Curve>();
            var uniqueCurves = new List<Curve>();
            try
            {
                // Создаем словарь для хранения уникальных идентификаторов кривых из source_curves
                var sourceIds = new Dictionary<string, Curve>();

                // Вычисляем уникальные идентификаторы для кривых из source_curves
                // Используем среднюю точку кривой для создания уникального ключа
                foreach (var curve in sourceCurves)
                {
                    // Получаем среднюю точку кривой с округлением для избежания проблем с плавающей запятой
                    var midpoint = curve.Evaluate(0.5, true).Round(GeometrySettings.RoundValue);
                    // Используем строковое представление точки как ключ
                    var key = $"{midpoint}";
                    // Curves are matched only by the string of their rounded midpoint, so
                    // different curves with the same midpoint count as equal. Later duplicates
                    // overwrite earlier ones, which does not matter because only the presence of a
                    // key is tested.
                    sourceIds[key] = curve;
                }

                // Проходим по кривым из target_curves и проверяем их наличие в source_curves
                foreach (var curve in targetCurves)
                {
                    // Получаем среднюю точку кривой из target_curves
                    var midpoint = curve.Evaluate(0.5, true).Round(GeometrySettings.RoundValue);
                    // Используем строковое представление точки как ключ
                    var key = $"{midpoint}";

                    // Если кривой с таким ключом нет в source_curves, добавляем её в результат
                    if (!sourceIds.ContainsKey(key)) uniqueCurves.Add(curve);
                }
            }
            catch (Exception )
            {
                
            }

            // After an exception, the curves found so far are returned.
            return uniqueCurves;
        }

        /// <summary>
        /// определяет, находится ли точка над (true) или под (false) линией
        /// </summary>
        public static bool GetPositionRelativeLine(Line line, XYZ point)
        {
            // Only X and Y are used. lineValue is positive when the point lies to the right of the
            // direction from end 0 to end 1. For the line (0,0)→(1,0) and the point (0,1): A = 0,
            // B = -1, C = 0, value -1, so the result is true. A point on the line gives
            // false.
            double x1 = line.GetEndPoint(0).X;
            double y1 = line.GetEndPoint(0).Y;
            double x2 = line.GetEndPoint(1).X;
            double y2 = line.GetEndPoint(1).Y;

            // Вычисляем коэффициенты линии: Ax + By + C = 0
            double A = y2 - y1;
            double B = x1 - x2;
            double C = x2 * y1 - x1 * y2;

            // Вычисляем значение функции линии для точки
            double lineValue = A * point.X + B * point.Y + C;

            // Если lineValue < 0, точка выше линии
            // Если lineValue > 0, точка ниже линии
            // Если lineValue = 0, точка лежит на линии
            return lineValue < 0;
        }

        /// <summary>
        /// по заданному списку кривых и списку точек выполняется “сплит” — деление кривых, если
        /// в точке их проекции происходит пересечение, но где точки не совпадают с концом этих кривых 
        /// </summary>
        public static List<Curve> SplitCurvesByPoints(List<Curve> curves, List<XYZ> points)
        {
            var retlist = new List<Curve>();
            foreach (var curve in curves)
            {
                bool isproj = false;
                Curve rest = curve;
                int restIndex = -1;
                foreach (var pt in points.OrderBy(p => curve.Project(p)?.Parameter ?? 0))
                {
                    IntersectionResult proj = rest.Project(pt);
                    // Only points within 1e-6 of the curve split it, since the distance must round
                    // to 0 at six decimals.
                    if (proj != null && Math.Round(proj.Distance, 6).Equals(0))
                    {
                        // A projection onto an end point would produce a zero-length piece, so
                        // such a point is skipped.
                        if (proj.XYZPoint.IsAlmostEqualTo(rest.GetEndPoint(0)) ||
                            proj.XYZPoint.IsAlmostEqualTo(rest.GetEndPoint(1))) continue;
                        var spl_1 = rest.Clone();
                        // If the first half cannot be bounded, this point is skipped.
                        try
                        {
                            spl_1.MakeBound(rest.GetEndParameter(0), proj.Parameter);
                            if (restIndex >= 0) retlist[restIndex] = spl_1;
                            else retlist.Add(spl_1);
                            isproj = true;
                        }
                        catch
                        {
                            continue;
                        }

                        var spl_2 = rest.Clone();
                        try
                        {
                            spl_2.MakeBound(proj.Parameter, rest.GetEndParameter(1));
                            retlist.Add(spl_2);
                            restIndex = retlist.Count - 1;
                            rest = spl_2;
                            isproj = true;
                        }
                        catch
                        {
                        }
                    }


                }

                // A curve that no point split is kept whole.
                if (!isproj)
                {
                    retlist.Add(curve);
                }
            }

            return retlist;
        }

        public static XYZ IntersectInProjection(this Line line1, Line line2)
        {
            return null;
        }

        /// <summary>
        /// Вычисляет точку пересечения двух отрезков
        /// </summary>
        public static bool Intersect(
            System.Windows.Point pointA1,
            System.Windows.Point pointA2,
            System.Windows.Point pointB1,
            System.Windows.Point pointB2,
            out System.Windows.Point intersectionPoint,
            bool inclusiveEnds = true)
        {
            // Shared end points are checked first, so touching segments return the exact shared
            // vertex. With inclusiveEnds false, a shared end point means no intersection, whatever
            // else the segments do.
            double tolerance = 1e-6;
            intersectionPoint = default;

            try
            {
                // Проверяем, совпадают ли какие-либо конечные точки с высокой точностью
                if (pointA1.EqualsWithTolerance(pointB1, tolerance) || pointA1.EqualsWithTolerance(pointB2, tolerance))
                {
                    if (!inclusiveEnds) return false;
                    intersectionPoint = pointA1;
                    return true;
                }

                if (pointA2.EqualsWithTolerance(pointB1, tolerance) || pointA2.EqualsWithTolerance(pointB2, tolerance))
                {
                    if (!inclusiveEnds) return false;
                    intersectionPoint = pointA2;
                    return true;
                }

                var line1 = new LineSegment(pointA1, pointA2);
                var line2 = new LineSegment(pointB1, pointB2);

                // Попробуем стандартный метод пересечения
                bool ret = line1.TryIntersect(line2, out intersectionPoint, inclusiveEnds);

                // When TryIntersect finds nothing, an end point lying within tolerance on the
                // other segment still counts. The end points are tried in the order A1, A2, B1,
                // B2.
                if (!ret && inclusiveEnds)
                {
                    // Если метод не нашел пересечения, проверим точнее
                    // Проверяем, лежит ли любая из конечных точек на другом отрезке
                    if (line2.IsPointOnSegment(pointA1, tolerance))
                    {
                        intersectionPoint = pointA1;
                        return true;
                    }

                    if (line2.IsPointOnSegment(pointA2, tolerance))
                    {
                        intersectionPoint = pointA2;
                        return true;
                    }

                    if (line1.IsPointOnSegment(pointB1, tolerance))
                    {
                        intersectionPoint = pointB1;
                        return true;
                    }

                    if (line1.IsPointOnSegment(pointB2, tolerance))
                    {
                        intersectionPoint = pointB2;
                        return true;
                    }
                }

                return ret;
            }
            catch
            {
                // Any exception is reported as no intersection.
                return false;
            }
        }

        /// <summary>
        /// Объединяет две смежные кривые одного типа (отрезки, дуги, эллипсы) в одну кривую
        /// </summary>
        public static bool Union(this Curve curve1, Curve curve2, out Curve unionCurve)
        {
            unionCurve = null;
            // Types are compared by name only, so curves of different kinds never merge.
            if (!curve1.GetType().Name.Equals(curve2.GetType().Name)) return false;
            // Reorients the curves so that curve1 ends where curve2 starts. If no pair of ends
            // matches, the curves are used as given.
            if (curve1.GetEndPoint(1).IsAlmostEqualTo(curve2.GetEndPoint(1)))
                curve2 = curve2.CreateReversed();
            else if (curve1.GetEndPoint(0).IsAlmostEqualTo(curve2.GetEndPoint(1)))
            {
                curve1 = curve1.CreateReversed();
                curve2 = curve2.CreateReversed();
            }
            else if (curve1.GetEndPoint(0).IsAlmostEqualTo(curve2.GetEndPoint(0)))
            {
                curve1 = curve1.CreateReversed();
            }

            // Lines merge only when their directions match after reorienting.
            if (curve1 is Line line && curve2 is Line line1 && line.Direction.IsAlmostEqualTo(line1.Direction))
            {
                unionCurve = Line.CreateBound(line.GetEndPoint(0), line1.GetEndPoint(1));
                return true;
            }

            if (curve1 is Arc arc1 && curve2 is Arc arc2 && Math.Round(arc1.Radius, 9).Equals(Math.Round(arc2.Radius, 9)) &&
                arc1.Center.IsAlmostEqualTo(arc2.Center))
            {
                var startPt = arc1.GetEndPoint(0);
                var endPt = arc2.GetEndPoint(1);

                // The junction point serves as the point on the arc, so the merged arc passes
                // through it.
                var newMidPt = arc1.GetEndPoint(1);
                try
                {
                    // Equal end points cannot define a three-point arc. The end is therefore
                    // pulled back along arc2 by ShortCurveTolerance to the normalized parameter 1
                    // - tolerance / length. For example, a tolerance of 0.01 and a length of 10
                    // give 0.999.
                    if (startPt.IsAlmostEqualTo(endPt))
                    {
                        var newArc = arc2.Clone();
                        double start = arc2.GetEndParameter(0);
                        double end = arc2.GetEndParameter(1);
                        end = 1.0 - GeometrySettings.ShortCurveTolerance /arc2.Length;
      
                        end = arc2.ComputeRawParameter(end);
                        newArc.MakeBound(start, end);
                        endPt = newArc.GetEndPoint(1);
                    }

                    unionCurve = Arc.Create(startPt, endPt, newMidPt);
                }
                catch (Exception)
                {
                    // If the arc cannot be built, Union still returns true, with arc1 alone as the
                    // result.
                    unionCurve = arc1;
                }


                return true;
            }

            if (curve1 is Ellipse ellipse1 && curve2 is Ellipse ellipse2 &&
                Math.Round(ellipse1.RadiusX, 9).Equals(Math.Round(ellipse2.RadiusX, 9)) &&
                Math.Round(ellipse1.RadiusY, 9).Equals(Math.Round(ellipse2.RadiusY, 9)))
            {
                try
                {
                    unionCurve = ellipse1.Clone();
                    double normalizedStart = ellipse1.GetEndParameter(0);
                    double normalizedEnd = ellipse2.GetEndParameter(1);
                    // Adds 2π when the parameter range wraps past zero, so that end stays above
                    // start.
                    if (normalizedEnd < normalizedStart)
                        normalizedEnd += 2.0 * Math.PI;
                    // When the merged ellipse would close, the end is pulled back along ellipse2
                    // by ShortCurveTolerance, as for arcs.
                    if (ellipse2.GetEndPoint(1).IsAlmostEqualTo(ellipse1.GetEndPoint(0)))
                    {
                        var newArc = ellipse2.Clone() as Ellipse;
                        normalizedEnd = 1.0 - GeometrySettings.ShortCurveTolerance /ellipse2.Length;
      
                        normalizedEnd = ellipse2.ComputeRawParameter(normalizedEnd);

                    }

                    unionCurve.MakeBound(normalizedStart, normalizedEnd);
                }
                catch (Exception)
                {
                    // On failure the result is ellipse1, and true is still returned.
                    unionCurve = ellipse1;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Упрощает кривые, объединяя последовательные кривые одного типа
        /// </summary>
        public static List<Curve> Simplify(this IEnumerable<Curve> sourceCurves)
        {
            // Works on a copy. A merged curve is compared again with the next one, and pairs
            // that cannot be united are left as they are.
            var list = sourceCurves.ToList();
            if (list.Count > 1)
            {
                for (int i = 0; i < list.Count - 1; i++)
                {
                    if (list[i].Union(list[i + 1], out Curve curve) && curve != null)
                    {
                        list[i] = curve;
                        list.RemoveAt(i + 1);
                        i--;
                    }
                    else
                        continue;
                }
            }
            return list;
        }


    }
}
