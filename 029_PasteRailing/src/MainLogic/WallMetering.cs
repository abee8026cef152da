using Autodesk.Revit.DB;
using PasteRailing.Geometry;
using PasteRailing.MainLogic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PasteRailing.MainLogic
{
    /// <summary>
    /// Measures one wall in its constructor. Other WallMetering objects read its topFaces and
    /// CrossEdgesParameters through railingWalls, so those must be filled before joined walls are
    /// measured.
    /// </summary>
    class WallMetering
    {
        public RailingWalls railingWalls; //обратная ссылка только для добавления в переменную id проблемных стен

        public long id; //id экземпляра
        public ElementId elementId; //экземпляр стены
        public Wall wall; //сама стена 

        public Curve localCurve; //локальная кривая стены
        public Curve localCurveInZero; //локальная кривая в нулевой плоскости 
        public Curve unboundLocalCurveInZero; //нужен для поиска точек пересечений с ребрами граней

        public List<Face> topFaces; //лицевые грани - как правило 1 элемент, но порой бывает 2

        public List<long> JoinedElementIdsOnEnd0; //список ELementId соединенных элементов 
        public List<long> JoinedElementIdsOnEnd1;

        public List<(double, Curve)> CrossEdgesParameters; //среза с точкой пересечения с ребрами лицевой грани
        public List<double> Join0_parametersEdges; //список параметров срезов на начале
        public List<double> Join1_parametersEdges; //список параметров срезов на конце

        public List<(bool, List<(double, XYZ)>)> FacePoints; //кортеж признак допустимого перепада высот и список кортежей параметр и точка

        public List<Curve> PathCurves; //рассчетные отрезки будущих траекторий
        public List<(XYZ, XYZ, Curve, bool)> height_pathCurves; //0 - первая граничная точка, 1 - последняя граничная точка, 2-Curve, 3-признак допустимого перепада высот  

        public WallMetering(Wall wall, RailingWalls railingWalls)
        {
            JoinedElementIdsOnEnd0 = new List<long>();
            JoinedElementIdsOnEnd1 = new List<long>();
            CrossEdgesParameters = new List<(double, Curve)>();
            Join0_parametersEdges = new List<double>();
            Join1_parametersEdges = new List<double>();
            FacePoints = new List<(bool, List<(double, XYZ)>)>();
            PathCurves = new List<Curve>();
            height_pathCurves = new List<(XYZ, XYZ, Curve, bool)>();

            this.railingWalls = railingWalls;
            id = wall.Id.Value;
            this.wall = wall;
            elementId = wall.Id;
            LocationCurve locationCurve = wall.Location as LocationCurve;
            localCurve = locationCurve.Curve;

            // Top edges are flattened to Z = 0 before intersection, so the axis has to lie in the
            // same plane.
            localCurveInZero = localCurve.Clone().TranslateToZero(); //перенесли кривую в нулевую плоскость

            // The clone is made unbound so edges beyond the wall's end points can still be
            // crossed.
            unboundLocalCurveInZero = localCurveInZero.Clone(); //unbound можно сделать только на клоне кривой
            unboundLocalCurveInZero.MakeUnbound();

            topFaces = wall.GetTopFaces(); //получили лицевые грани - как правило 1 их них, но порой бывает несколько

            // The wall itself is reported among the elements at its own join, so its id is
            // removed.
            JoinedElementIdsOnEnd0 = locationCurve.get_ElementsAtJoin(0).Cast<Element>().Select(x => x.Id.Value) //получили id всех присоединенных элементов - 2 шт, но может быть более
                .Except(new List<long>() { id }).ToList(); //исключили id самой стены

            JoinedElementIdsOnEnd1 = locationCurve.get_ElementsAtJoin(1).Cast<Element>().Select(x => x.Id.Value)
                .Except(new List<long>() { id }).ToList();
            // If the search throws, the wall is logged and left with empty parameter, point and
            // path lists.
            try
            {
                CrossEdgesParameters = GetCrossEdgesParameters();
            }//среза с точкой пересечения с ребрами лицевой грани
            catch
            {
                Menu._counterNotCrossPointTopFaces += 1;
                Menu._logEmptyTopFacePoints += @"
Id: " + this.id;
                return;
            }

            // The order matters. Overlapping edges are dropped first, then parameters are snapped
            // to the exact crossing, then mapped onto localCurve, then sorted. GetFaceSortedPoints
            // relies on this ascending order, so First and Last of each contour are its end
            // crossings.
            RemoveJoinedCrossEdgesParameters(); //убрал пересекающиеся между собой срезы
            SnapCrossEdgesParameters(); //уточнил параметры срезов по пересечению с локальной кривой

            RecalculateCrossEdgesParameters(); //пересчитал параметры срезов для локальной кривой

            CrossEdgesParameters = CrossEdgesParameters.OrderBy(x => x.Item1).ToList();

            FacePoints = GetFaceSortedPoints();  //кортеж признак допустимого перепада высот и список кортежей параметр и точка

            PathCurves = GetPathCurves(); //рассчетные отрезки будущих траекторий
        }

        /// <summary>
        /// Returns parameters of this wall's edges that touch any edge of a wall joined at the
        /// given end (0 = start, otherwise end). Joined walls that are not in WallMeteringList
        /// contribute nothing. Duplicates are removed before returning.
        /// </summary>
        public List<double> GetJoinEdgesParameters(int end) //только выбранного конца: срезы, пересекающиеся со срезами присоединенных стен
        {
            var joinElementIdsOnEnd = end.Equals(0) ? JoinedElementIdsOnEnd0 : JoinedElementIdsOnEnd1; //что записано в ключе CrossEdgesParameters 
            var walls = railingWalls.WallMeteringList.Where(
                wallMetering => joinElementIdsOnEnd.IndexOf(wallMetering.id) != -1).ToList(); //только стены, присоединенные к выбранному концу

            var crossEdgesParameters = walls.Select(x => x.CrossEdgesParameters).SelectMany(x => x).ToList(); //схлапнули до одного списка срезов присоединенных стен

            List<double> joinEdgesParameters = new List<double>();
            foreach ((double, Curve) crossEdgesParameter in crossEdgesParameters)
            {
                foreach ((double, Curve) parameters in CrossEdgesParameters)
                {
                    var resultIntersection = parameters.Item2.Intersect(crossEdgesParameter.Item2, out IntersectionResultArray intersections);
                    var notIntersection = resultIntersection.Equals(SetComparisonResult.Disjoint);
                    if (notIntersection) continue;
                    joinEdgesParameters.Add(parameters.Item1);
                }
            }

            return joinEdgesParameters.ToHashSet().ToList();
        }

     
        /// <summary>
        /// For every contour of every top face, it collects the points where the vertical at each
        /// edge parameter meets the contour. A contour with no hits is left out.
        /// </summary>
        public List<(bool, List<(double, XYZ)>)> GetFaceSortedPoints() //кортеж признак допустимого перепада высот и список кортежей параметр и точка
        {
            List<(Line, double)> lineParameters = new List<(Line, double)>();

            foreach ((double, Curve) en in CrossEdgesParameters) //нашли точки на локальной кривой, соответствующие срезам
            {
                // false means the parameter is raw, which is why RecalculateCrossEdgesParameters
                // converts to localCurve's raw range first.
                XYZ p = localCurve.Evaluate(en.Item1, false);
                Line line = Line.CreateUnbound(p, XYZ.BasisZ);
                lineParameters.Add((line, en.Item1));
            }

            var facesSortedPoints = new List<(bool, List<(double, XYZ)>)>(); //для каждого контура будет свой набор точек

            foreach (var face in topFaces)
            {
                foreach (CurveLoop contour in face.GetEdgesAsCurveLoops()) //для каждой грани проходим все контуры 1-внешний, остальные внутренние
                {
                    List<(double, XYZ)> pointList = new List<(double, XYZ)>();

                    foreach ((Line, double) lineParameter in lineParameters) //для каждого контура проходим все вертикали срезов
                    {
                        foreach (Curve curve in contour) //для каждой кривой контура
                        {

                            var resultIntersection = curve.Intersect(lineParameter.Item1, out IntersectionResultArray intersections);
                            var haveIntersection = resultIntersection.Equals(SetComparisonResult.Overlap);
                            if (!haveIntersection) continue;
                            var count = intersections.Count;
                            // Only a single clean hit is kept. Tangent or multiple hits on one
                            // edge are skipped.
                            var notEmpty = count.Equals(1);
                            if (!notEmpty) continue;
                            var sortIntersections = intersections.Cast<IntersectionResult>().ToList();
                            pointList.Add((lineParameter.Item2, sortIntersections.First().XYZPoint));
                        }
                    }

                    if (pointList.Any())
                    {
                        // Only the two outermost points are compared. A dip in the middle does not
                        // affect the flag.
                        var jointHeightFaceCondition = Math.Abs(pointList.First().Item2.Z - pointList.Last().Item2.Z) < Menu.maxHeightDifferenceFeet; //перепад высот между крайними точками контура не больше допустимого
                        facesSortedPoints.Add((jointHeightFaceCondition, pointList));
                    }
                }
            }
            return facesSortedPoints;
        }

        /// <summary>
        /// Builds one segment of the unbound axis per contour, between its first and last
        /// parameters. These can be adjusted to a wall end by ReplaceJoin. Each accepted segment is
        /// added to pathCurves and height_pathCurves together, so the two lists stay index-aligned.
        /// </summary>
        public List<Curve> GetPathCurves()
        {
            List<Curve> pathCurves = new List<Curve>();
            foreach ((bool, List<(double, XYZ)>) pointsByFace in FacePoints)
            {
                // A segment needs two distinct points. The wall is recorded as failed only when
                // this single contour was its only one.
                var conditionCountFacePoint = pointsByFace.Item2.Count > 1;
                if (!conditionCountFacePoint)
                {
                    var singleFace = FacePoints.Count.Equals(1);
                    if (singleFace) railingWalls.failed_build_railing_wall_ids.Add(elementId);
                    continue; //избежать фантомных отрезков Curve 
                }

                Curve pathCurve = unboundLocalCurveInZero.Clone();

                (double, XYZ) pointPair0 = pointsByFace.Item2.First(); //левая граничная точка
                (double, XYZ) pointPair1 = pointsByFace.Item2.Last(); //правая граничная точка

                (double, XYZ) replacedPointPair0 = ReplaceJoin(pointPair0);  //подправляет граничные точки в случае Join
                (double, XYZ) replacedPointPair1 = ReplaceJoin(pointPair1);

                pointPair0 = replacedPointPair0;
                pointPair1 = replacedPointPair1;

                // Only the parameters are swapped. The XYZ points keep their first/last order, so
                // Item1 of height_pathCurves may sit at the larger parameter.
                var pairNotInOrderParametrs = pointPair0.Item1 > pointPair1.Item1;
                if (pairNotInOrderParametrs) (pointPair0.Item1, pointPair1.Item1) = (pointPair1.Item1, pointPair0.Item1); //перестановка местами параметров

                try //пробуем выполнить 
                {
                    // MakeBound throws for equal or out-of-range parameters. That case is counted
                    // and the contour is skipped.
                    pathCurve.MakeBound(pointPair0.Item1, pointPair1.Item1);

                    // Segments not longer than Menu.minSnippetLengthFeet are discarded and
                    // counted.
                    var correctSnippetLength = pathCurve.ApproximateLength > Menu.minSnippetLengthFeet;
                    if (correctSnippetLength)
                    {
                        height_pathCurves.Add((pointPair0.Item2, pointPair1.Item2, pathCurve, pointsByFace.Item1));
                        pathCurves.Add(pathCurve);
                    }
                    else
                    {
                        Menu._counterMinSnippetLengthFeet += 1;
                        Menu._logMinSnippetLengthFeet += @"
Не подходящая длина листа " + Math.Round(pathCurve.ApproximateLength, 2);
                    }
                }
                catch
                {
                    Menu._counterMinSnippetLengthFeet += 1;
                    Menu._logMinSnippetLengthFeet += @"
Не выполнилось MakeBound в GetPathCurves для кривой" ;
                    continue; //избежать исключения!
                }
            }

            // RemoveSuperset also trims height_pathCurves, so it must run only after all additions
            // above.
            pathCurves = RemoveSuperset(pathCurves);
            return pathCurves;
        }

        /// <summary>
        /// Drops later curves that are equal to an earlier one, have the same end parameters in
        /// either direction, or lie inside its parameter interval. For example, [0, 10] removes [2,
        /// 8]. Only the later index j is ever removed.
        /// </summary>
        private List<Curve> RemoveSuperset(List<Curve> curves)
        {
            var deletedParts = new List<int>();
            for (int i = 0; i < curves.Count - 1; i++) //пробегаем весь список до предпоследнего элемента
            {
                for (int j = i + 1; j < curves.Count; j++) //сравниваем со всеми следующими элементами
                {
                    SetComparisonResult resultIntersection0 = curves[i].Intersect(curves[j]);
                    var partersEquals = resultIntersection0.Equals(SetComparisonResult.Equal);
                    if (partersEquals)
                    {
                        deletedParts.Add(j);
                        continue;
                    }
                    var haveIntersection = resultIntersection0.Equals(SetComparisonResult.Overlap);
                    if (!haveIntersection) continue;
                    var m0 = curves[i].GetEndParameter(0);
                    var n0 = curves[j].GetEndParameter(0);
                    var m1 = curves[i].GetEndParameter(1);
                    var n1 = curves[j].GetEndParameter(1);
                    var sameEnds = (m0 == n0 && m1 == n1) || (m0 == n1 && m1 == n0);
                    if (sameEnds)
                    {
                        deletedParts.Add(j);
                    }
                    var parametrIncludedInterval = m0 <= n0 && m1 >= n1;
                    if (parametrIncludedInterval)
                    {
                        deletedParts.Add(j);
                    }
                }
            }
            // Indices are deduplicated and then removed from highest to lowest, so the indices
            // still to be removed stay valid.
            deletedParts = deletedParts.ToHashSet().ToList();
            deletedParts.Sort(); //сортируем индексы
            deletedParts.Reverse(); //развернули, чтобы удалять с конца

            int previousDuplicateValue = -1;
            foreach (int duplicateValue in deletedParts) //индексы соответствуют индексам в curves и height_pathCurves -> удаляем с конца
            {
                var noReiteration = duplicateValue == previousDuplicateValue;
                if (noReiteration)
                {
                    continue;
                }
                // Both lists are removed from at the same index because they were filled in
                // lockstep.
                curves.RemoveAt(duplicateValue); //для старшей (только Curve)
                height_pathCurves.RemoveAt(duplicateValue); //для младшей (высота и признак перепада)
            }
            return curves;
        }

        /// <summary>
        /// If the parameter is listed as a join parameter, it moves to that wall end. The height
        /// becomes the highest single-hit crossing of a vertical at the end point with this wall's
        /// or the joined walls' top faces.
        /// </summary>
        private (double, XYZ) ReplaceJoin((double, XYZ) param)
        {
            var id0 = Join0_parametersEdges.IndexOf(param.Item1); //где Join0 или Join1?
            var id1 = Join1_parametersEdges.IndexOf(param.Item1);
            var edge0 = localCurve is Arc;
            var edge1 = localCurve is Ellipse;
            var notLineDirect = edge0 || edge1;
            var intersect = id0 != -1 && id1 != -1;
            var notCorrectJoin = notLineDirect && intersect;
            // When the parameter is in both join lists, an arc or ellipse wall keeps it unchanged.
            if (notCorrectJoin) return param;  //криволинейные стены с параметром в обоих Join не заменяются

            int replacementID = -1;
            if (!(id0 == -1)) replacementID = 0;
            // If the parameter is in both lists on a straight wall, the end at index 1 wins
            // because it is assigned last.
            if (!(id1 == -1)) replacementID = 1;

            if (replacementID != -1)
            {
                var point = localCurve.GetEndPoint(replacementID); //взяли точку конца, на которой надо заменить
                bool isReplacementID0 = replacementID.Equals(0); //начало или конец кривой
                var vert = Line.CreateUnbound(point, new XYZ(0, 0, 1)); //линия из этой точки направленная вверх

                var crossEdgeIndexes = isReplacementID0 ? JoinedElementIdsOnEnd0 : JoinedElementIdsOnEnd1;
                List<Face> joinFaces = new List<Face>(topFaces);
                crossEdgeIndexes.ForEach(jid =>
                {
                    var joins = railingWalls.WallMeteringList.Where(jw => jw.id == jid).ToList();
                    joins.ForEach((jw) => { joinFaces.AddRange(jw.topFaces); });
                }); //обратная ссылка помогла добавить грани присоединенных стен в joinFaces
                // Duplicates are removed so a face shared through several joins is intersected
                // once.
                joinFaces = joinFaces.ToHashSet().ToList();

                List<XYZ> pointsByFace = new List<XYZ>(); //точки пересечения вертикали с гранями
                joinFaces.ForEach(face =>
                {
                    var resultIntersection0 = face.Intersect(vert, out IntersectionResultArray intersections);
                    var haveIntersection0 = resultIntersection0.Equals(SetComparisonResult.Overlap);
                    if (!haveIntersection0) return;  //если не пересекается, к следующей грани
                    var crossPoints = intersections.Cast<IntersectionResult>().ToList();
                    var count1 = crossPoints.Count;
                    var notEmpty = count1.Equals(1);
                    if (!notEmpty) return;
                    pointsByFace.Add(crossPoints.First().XYZPoint);
                });
                pointsByFace.Sort((x, y) => y.Z.CompareTo(x.Z)); //сортировка по убыванию высоты
                try
                {
                    // With no crossing points, First() throws and the original pair is returned.
                    return (localCurve.GetEndParameter(replacementID), pointsByFace.First()); //если точек нет, отпускаем параметр
                }
                catch { return param; }
            }
            return param;
        }
        /// <summary>
        /// For each unique top edge, it walks its flattened tessellation and records the axis
        /// parameter of the first chord that crosses the unbound zero-plane axis. Only one crossing
        /// per edge is kept.
        /// </summary>
        private List<(double, Curve)> GetCrossEdgesParameters() //находит пересечения локальной кривой с ребрами граней
        {
            var curves = topFaces
                    .Select(x => x.GetEdgesAsCurveLoops()) //получил список контуров для каждой грани
                    .Select(x => x.SelectMany(contour => contour.ToList())).SelectMany(x => x).ToList(); //получил одномерный список кривых
            // Edges are treated as duplicates when their midpoints match exactly, using normalized
            // parameter 0.5.
            curves = curves
                .GroupBy(x => new
                {
                    x.Evaluate(0.5, true).X,
                    x.Evaluate(0.5, true).Y,
                    x.Evaluate(0.5, true).Z
                }) //удалил не уникальные кривые (с одними и теми же координатами центра)
                .Select(x => x.First())
                .ToList();

            List<(double, Curve)> localCrossFaceParameters = new List<(double, Curve)>();
            foreach (var curve in curves) //для каждой кривой грани
            {
                var tessellatePoints = curve
                    .Tessellate()
                    .Select(x => x.Flat(0))
                    .ToList();

                var v0 = tessellatePoints.First(); //первый элемент
                int p = 1; //начало цикла с элемента 1 (второй элемент)
                while (p < tessellatePoints.Count)
                {
                    try
                    {
                        // CreateBound throws on chords shorter than Revit's tolerance. v0 is then
                        // kept, so the next chord starts from the same point and is longer.
                        Line line = Line.CreateBound(v0, tessellatePoints[p]);
                        var resultIntersection0 = unboundLocalCurveInZero.Intersect(line, out IntersectionResultArray intersections);
                        var haveIntersection0 = resultIntersection0.Equals(SetComparisonResult.Overlap);
                        if (haveIntersection0)
                        {
                            var crossPoints = intersections.Cast<IntersectionResult>().ToList();
                            localCrossFaceParameters.Add((crossPoints.First().UVPoint.U, curve)); //параметр и кривая
                            break;
                        }
                        v0 = tessellatePoints[p]; //замена первого элемента на следующий
                    }
                    catch (Exception) //слишком короткий отрезок - продлеваем до следующей точки
                    {
                        // On the last point, the start falls back to the previous point, but the
                        // loop ends here anyway.
                        var takeLastElement = p.Equals(tessellatePoints.Count - 1);
                        if (takeLastElement)
                        {
                            try
                            {
                                v0 = tessellatePoints[p - 1]; //замена первого элемента на предыдущий
                            }
                            catch { }
                        }
                    }
                    p++;
                }
            }

            // Exact equality on the parameter only. Values that differ slightly are both kept.
            localCrossFaceParameters = localCrossFaceParameters.GroupBy(x => x.Item1).Select(x => x.First()).ToList(); //убираем дубли по первому элементу кортежа
            return localCrossFaceParameters;
        }

        /// <summary>
        /// Two edges that overlap each other are both removed, not just one of them. An index hit
        /// by several pairs appears repeatedly and is removed once, because the list is sorted in
        /// descending order and repeats are skipped.
        /// </summary>
        private void RemoveJoinedCrossEdgesParameters()
        {
            var deletedParts = new List<int>();
            for (int i = 0; i < CrossEdgesParameters.Count - 1; i++) //пробегаем весь список до предпоследнего элемента
            {
                for (int j = i + 1; j < CrossEdgesParameters.Count; j++) //сравниваем со всеми следующими элементами
                {
                    SetComparisonResult resultIntersection0 = CrossEdgesParameters[i].Item2.Intersect(CrossEdgesParameters[j].Item2);
                    var haveIntersection = resultIntersection0.Equals(SetComparisonResult.Overlap);
                    if (!haveIntersection) continue;
                    deletedParts.Add(j); //добавляю срез с индексом с большим 
                    deletedParts.Add(i); //и с индексом с меньшим
                }
            }
            deletedParts.Sort(); //сортируем индексы
            deletedParts.Reverse(); //развернули, чтобы удалять с конца

            int previousDuplicateValue = -1;
            foreach (int duplicateValue in deletedParts) //индексы соответствуют индексам в CrossEdgesParameters -> удаляем с конца
            {
                var isReiteration = duplicateValue == previousDuplicateValue;
                if (isReiteration) continue;
                CrossEdgesParameters.RemoveAt(duplicateValue);
                previousDuplicateValue = duplicateValue;
            }
        }

        /// <summary>
        /// If an edge no longer meets the axis, or the intersection throws, its tessellation-based
        /// parameter stays as it is.
        /// </summary>
        private void SnapCrossEdgesParameters() //заменяет параметры срезов параметрами пересечения с локальной кривой
        {
            for (int i = 0; i < CrossEdgesParameters.Count; i++) //пробегаем весь список
            {
                try
                {
                    SetComparisonResult resultIntersection0 = unboundLocalCurveInZero.Intersect(CrossEdgesParameters[i].Item2, out IntersectionResultArray intersections);
                    var haveIntersection0 = resultIntersection0.Equals(SetComparisonResult.Overlap);
                    if (!haveIntersection0) continue;
                    var crossPoints = intersections.Cast<IntersectionResult>().ToList();
                    CrossEdgesParameters[i] = (crossPoints.First().UVPoint.U, CrossEdgesParameters[i].Item2); //параметр точки пересечения
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// Each parameter is passed through the normalized form and back to raw on localCurve, so
        /// later Evaluate(…, false), MakeBound and GetEndParameter comparisons use localCurve's
        /// parameter range.
        /// </summary>
        private void RecalculateCrossEdgesParameters() //пересчитал параметры срезов через нормализованный параметр локальной кривой
        {
            List<(double, Curve)> modifiedCrossEdgesParameters = new();
            foreach ((double, Curve) crossEdgeParameter in CrossEdgesParameters)
            {
                var normalizedParameter = localCurve.ComputeNormalizedParameter(crossEdgeParameter.Item1);
                var rawParameter = localCurve.ComputeRawParameter(normalizedParameter);
                modifiedCrossEdgesParameters.Add((rawParameter, crossEdgeParameter.Item2));
            }

            modifiedCrossEdgesParameters.Sort((x, y) => x.Item1.CompareTo(y.Item1)); //отсортировали по возрастанию параметра

            CrossEdgesParameters = modifiedCrossEdgesParameters;
        }
    }
}
