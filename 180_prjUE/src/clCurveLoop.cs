/*
 * Merges two Revit curve loops into one contour. JoinCurveLoop collects touch and crossing points
 * for every pair of segments through GetIntersectionPoints and splits the segments of both loops
 * at those points with CurveLstWithAdditionalPoints. It then removes each pair of segments that
 * has the same endpoints in both loops, which is their shared boundary. The remaining segments go
 * to GetCountur, which orders them with mRecurs.GetListLoops, flips them with SetDirection and
 * TouchPlaceXYZ, and rebuilds each one to start at the previous segment's end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using static iCurve;
using Microsoft.VisualBasic;
using Exception = System.Exception;

namespace prjUE;

public class clCurveLoop
{
    /// <summary>
    /// Возвращает набор точек через которые необходимо базить контуры
    /// </summary>
    /// <param name="doc">документ</param>
    /// <param name="crv1">первая кривая</param>
    /// <param name="crv2">вторая кривая</param>
    /// <returns>точки пересечения или касания кривых</returns>
    public static List<XYZ> GetIntersectionPoints(Document doc, Curve crv1, Curve crv2)
    {
        // Distance tolerance used only by the endpoint-touch fallback below.
        var accur = 0.0001;
        var res1 = new List<XYZ>();
        var res = new List<XYZ>();
        // VersionNumber is the Revit release number as text, so the choice between the two helper
        // routines depends on the running release.
        var rev = Convert.ToInt32(doc.Application.VersionNumber);
        if (rev < 2027) res = GeomUtils.GetCurvesPointsOld(crv1, crv2);
            else
        {
            res = GeomUtils.GetCurvesPointsNew(crv1, crv2);
        }

        // When the helper finds nothing, each of the four endpoints is tested against the other
        // curve, which catches curves that only touch at an end. A shared endpoint is added twice,
        // once from each curve's test, and JoinCurveLoop removes such repeats with Distinct.
        if (!res.Any())
        {
            var distTest0p0 = crv1.Distance(crv2.GetEndPoint(0));
            if (distTest0p0 < accur) res1.Add(crv2.GetEndPoint(0));

            var distTest0p1 = crv1.Distance(crv2.GetEndPoint(1));
            if (distTest0p1 < accur) res1.Add(crv2.GetEndPoint(1));

            var distTest1p0 = crv2.Distance(crv1.GetEndPoint(0));
            if (distTest1p0 < accur) res1.Add(crv1.GetEndPoint(0));

            var distTest1p1 = crv2.Distance(crv1.GetEndPoint(1));
            if (distTest1p1 < accur) res1.Add(crv1.GetEndPoint(1));
        }

        // The helper's points are copied as they are, so the result is never null but may be
        // empty.
        if (res.Any())
            for (var i = 0; i <= res.Count - 1; i++)
                res1.Add(res[i]);

        return res1;
    }

    /// <summary>
    /// Tests the endpoint pairs in the order end–start, end–end, start–end, start–start, and the
    /// first match wins. The first letter of the code names the current segment's end and the
    /// second names the next segment's end. When no pair matches, the result is null, and
    /// SetDirection then leaves both curves unchanged.
    /// </summary>
    public static string TouchPlaceXYZ(clWallAnaliticModel WampCurrent, clWallAnaliticModel WampNext)
    {
        var tuchType = default(string);

        // This value is only used rounded to the integer 2 and passed as the precision argument of
        // XYZCompare.
        var accur = 2.0;
        if (mFunction.XYZCompare(WampCurrent.EndPoint, WampNext.StartPoint, (int)Math.Round(accur))) tuchType = "es";
        else if (mFunction.XYZCompare(WampCurrent.EndPoint, WampNext.EndPoint, (int)Math.Round(accur))) tuchType = "ee";
        else if (mFunction.XYZCompare(WampCurrent.StartPoint, WampNext.EndPoint, (int)Math.Round(accur)))
            tuchType = "se";
        else if (mFunction.XYZCompare(WampCurrent.StartPoint, WampNext.StartPoint, (int)Math.Round(accur))) tuchType = "ss";

        return tuchType;
    }

    /// <summary>
    /// Устанавливает как должны ориентироваться линии входящие в контур
    /// </summary>
    /// <param name="cloops">линии контура</param>
    /// <param name="ResQUEUE">Рекурсивный список линий, группирующий свзяанные контура по спискам</param>
    public static void SetDirection(ref List<Curve> cloops, List<List<int>> ResQUEUE)
    {
        // Walks every group in ResQUEUE pair by pair and reverses curves in place so each pair
        // joins end to start. Because the list is changed as it goes, each later pair sees the
        // orientation set by earlier pairs.
        for (var i = 0; i <= ResQUEUE.Count - 1; i++)
            for (var j = 0; j <= ResQUEUE[i].Count - 2; j++)
            {
                var currInd = ResQUEUE[i][j];
                var nextInd = ResQUEUE[i][j + 1];
                // Endpoint models of both curves are built so TouchPlaceXYZ can compare their
                // start and end points.
                var wampCurr = new clWallAnaliticModel(cloops[currInd].GetEndPoint(0), cloops[currInd].GetEndPoint(1));
                var wampNext = new clWallAnaliticModel(cloops[nextInd].GetEndPoint(0), cloops[nextInd].GetEndPoint(1));
                var tochType = TouchPlaceXYZ(wampCurr, wampNext);
                switch (tochType)
                {
                    case "es":
                        // нормально: конец текущего касается начала следующего: ничего не делаем
                        break;
                    case "ee":
                        // конец текущего касается конца следующего: следующий переворачиваем
                    {
                        cloops[nextInd] =
                            cloops[nextInd].CreateReversed();
                        break;
                    }
                    case "se":
                        // начало текущего касается конца следующего: переворачиваем и текущий и следующий
                        cloops[currInd] = cloops[currInd].CreateReversed();
                        cloops[nextInd] = cloops[nextInd].CreateReversed();
                        break;
                    case "ss":
                        // начало текущего касается начала следующего: переворачиваем текущий 
                        cloops[currInd] = cloops[currInd].CreateReversed();
                        break;
                }
            }
    }


    /// <summary>
    /// Сцепляет два CurveLoop
    /// </summary>
    /// <returns>Возвращает CurveLoop состоящую из двух CurveLoop</returns>
    public static CurveLoop JoinCurveLoop(Document doc,
        CurveLoop CurveLoop1, CurveLoop CurveLoop2)
    {
        //Список для добавления всех точек пересечений
        var MegaPointList = new List<XYZ>();

        //Пробегаем циквом по сегментам CurveLoop1 (кусочки границы отверстия)
        foreach (var crv1 in CurveLoop1)
        {
            //Пробегаем циквом по сегментам CurveLoop2 (кусочки границы отверстия)
            foreach (var crv2 in CurveLoop2)
            {
                //РЕЖИМ ПЕРЕСЕЧЕНИЯ
                var MegaPointLists = GetIntersectionPoints(doc, crv1, crv2);

                //если массив не пустой, то добавляем в массив пересечений
                if (!Information.IsNothing(MegaPointLists)) MegaPointList.AddRange(MegaPointLists);
            }
        }


        // Фильтр одинаковых точек
        MegaPointList = MegaPointList.Distinct(new XYZComparer()).ToList();

        // Lists are used so segments can be split and removed. Replaced items are new curves, so
        // the input loops keep their segments.
        var CurveLoop1lst = CurveLoop1.ToList();
        var CurveLoop2lst = CurveLoop2.ToList();

        //рекурсивная функция добавляет точки пересечений в CurveLoop1
        CurveLstWithAdditionalPoints(doc, MegaPointList, ref CurveLoop1lst);

        //рекурсивная функция добавляет точки пересечений в CurveLoop2
        CurveLstWithAdditionalPoints(doc, MegaPointList, ref CurveLoop2lst);

        //отчищаем области сопряжения
        var i = 0;
        // Precision passed to XYZCompare when matching shared segments in either direction.
        var prec = 2;

        // Scans list 1 and looks in list 2 for a segment with the same endpoints, in the same or
        // the opposite direction. When one is found, both are removed and i is not advanced,
        // because RemoveAt moves the next element into slot i. For example, an edge A–B in loop 1
        // and B–A in loop 2 are both dropped. The loop ends because each pass either removes an
        // item or moves i forward.
        while (true)
        {
            if (i > CurveLoop1lst.Count - 1) break;
            var removed = false;
            for (var j = 0; !(j > CurveLoop2lst.Count - 1); j++)
                if ((mFunction.XYZCompare(CurveLoop1lst[i].GetEndPoint(0), CurveLoop2lst[j].GetEndPoint(0), prec) &
                     mFunction.XYZCompare(CurveLoop1lst[i].GetEndPoint(1), CurveLoop2lst[j].GetEndPoint(1), prec)) |
                    (mFunction.XYZCompare(CurveLoop1lst[i].GetEndPoint(0), CurveLoop2lst[j].GetEndPoint(1), prec) &
                     mFunction.XYZCompare(CurveLoop1lst[i].GetEndPoint(1), CurveLoop2lst[j].GetEndPoint(0), prec)))
                {
                    // Only the first matching segment of list 2 is removed for each match.
                    CurveLoop1lst.RemoveAt(i);
                    CurveLoop2lst.RemoveAt(j);
                    removed = true;
                    break;
                }

            //Описание: если не нужно сдвигаем вперед указатель 
            if (!removed) i = i + 1;
        }

        //добавляем CurveLoop2 в CurveLoop1lst
        CurveLoop1lst.AddRange(CurveLoop2lst);

        //Создаем CurveLoop по данным из CurveLoop1
        return GetCountur(CurveLoop1lst);
    }

    /// <summary>
    /// Генерирует InCurveLoopReady по сырым данным из CurveLoop1lst
    /// Сам высчитывает ближайшие точки, сам распределяет сегменты по порядку
    /// От того, как будут расположены сегменты (по часовой или против часовой)
    /// зависит их направленность
    /// </summary>
    /// <param name="CurveLoop1lst">Сырые данные (Неотсортированные вообще) CurveLoops</param>
    public static CurveLoop GetCountur(List<Curve> CurveLoop1lst)
    {
        // Only the first group, ResQUEUE[0], is used when building the loop below. Segments that
        // fall into other groups are oriented but left out of the result.
        var ResQUEUE = mRecurs.GetListLoops(CurveLoop1lst);
        //Устанавливаем направленность сегментов CurveLoop
        SetDirection(ref CurveLoop1lst, ResQUEUE);

        var oInCurveLoop = new CurveLoop();
        // A value of -1 marks the first segment, whose predecessor is taken from the end of the
        // group.
        var prevInd = -1;

        for (var i1 = 0; i1 <= ResQUEUE[0].Count - 1; i1++)
        {
            var i = ResQUEUE[0][i1];
            var crv = CurveLoop1lst[i];
            if (prevInd != -1)
            {
                // Each segment is rebuilt to start exactly at the previous segment's end, which
                // closes tolerance gaps. For an arc, the second tessellation point serves as the
                // point on the arc. Other curve types are appended unchanged.
                var type = crv.GetType();
                if (type == typeof(Line)) crv = Line.CreateBound(CurveLoop1lst[prevInd].GetEndPoint(1), crv.GetEndPoint(1));
                else if (type == typeof(Arc)) crv = Arc.Create(CurveLoop1lst[prevInd].GetEndPoint(1), crv.GetEndPoint(1), crv.Tessellate()[1]);
                else if (type == typeof(HermiteSpline))
                {
                    var newPointsList = new List<XYZ>();
                    // The previous end point is added to the spline points only when it differs,
                    // at precision 5, from the spline's first tessellated point.
                    if (!mFunction.XYZCompare(CurveLoop1lst[prevInd].GetEndPoint(1), crv.Tessellate()[0], 5))
                        newPointsList.Add(CurveLoop1lst[prevInd].GetEndPoint(1));
                    newPointsList.AddRange(crv.Tessellate());
                    crv = HermiteSpline.Create(newPointsList, false);
                }
            }
            else
            {
                int prevInd1;
                try
                {
                    // This indexing only works when the group holds every curve. For example, with
                    // 6 curves and a group of 4, index 5 is out of range, the exception is caught,
                    // and the fallback uses the group's last entry, ResQUEUE[0][3].
                    prevInd1 = ResQUEUE[0][CurveLoop1lst.Count - 1];
                }
                catch (Exception ex)
                {
                    var mes = ex.Message;
                    prevInd1 = ResQUEUE[0][ResQUEUE[0].Count - 1];
                }
                var type = crv.GetType();
                if (type == typeof(Line)) crv = Line.CreateBound(CurveLoop1lst[prevInd1].GetEndPoint(1), crv.GetEndPoint(1));
                else if (type == typeof(Arc)) crv = Arc.Create(CurveLoop1lst[prevInd1].GetEndPoint(1), crv.GetEndPoint(1), crv.Tessellate()[1]);
                else if (type == typeof(HermiteSpline))
                {
                    var newPointsList = new List<XYZ>();
                    if (!mFunction.XYZCompare(CurveLoop1lst[prevInd1].GetEndPoint(1), crv.Tessellate()[0], 5))
                        newPointsList.Add(CurveLoop1lst[prevInd1].GetEndPoint(1));
                    newPointsList.AddRange(crv.Tessellate());
                    crv = HermiteSpline.Create(newPointsList, false);
                }
            }
            // The original index is stored, so the next segment starts at the end of the unrebuilt
            // curve in the list. For lines and arcs this is the same as the rebuilt curve's end.
            prevInd = i;
            oInCurveLoop.Append(crv);
        }
        return oInCurveLoop;
    }

    /// <summary>
    /// Функция, модифицирующая CurveLoop как список линий.
    /// Используется в JoinCurveLoop
    /// Ибо указатели
    /// </summary>
    public static void CurveLstWithAdditionalPoints(Document doc, List<XYZ> lst, ref List<Curve> CurveLoop1lst)
    {
        // For each point, every curve within 0.0005 of the point that does not already have it as
        // an endpoint is split in two at the point. The second piece is inserted at j+1, so the
        // scan reaches it next. Because the point is now that piece's endpoint, it is not split
        // again.
        var prec = 2;
        for (var i = 0; i <= lst.Count - 1; i++)
        {
            //проверяем здесь все линии
            for (var j = 0; CurveLoop1lst.Count > j; j++)
            {
                // This tolerance is larger than the 0.0001 used in GetIntersectionPoints.
                if (CurveLoop1lst[j].Distance(lst[i]) < 0.0005)
                {
                    // Both comparisons always run, because & does not short-circuit. A point that
                    // matches either end at precision 2 causes no split, which avoids
                    // near-zero-length pieces.
                    if (!mFunction.XYZCompare(CurveLoop1lst[j].GetEndPoint(0), lst[i], prec) &
                        !mFunction.XYZCompare(CurveLoop1lst[j].GetEndPoint(1), lst[i], prec))
                    {
                        //если найдена точка то проводим манипуляции с линией
                        if (mGeometricG.NiC(CurveLoop1lst[j]).isArc())
                        {
                            var cropv1 = (Arc)mFunction.CreateCrvBy2Points(doc, CurveLoop1lst[j].GetEndPoint(0),
                                lst[i], CurveLoop1lst[j]);
                            var cropv2 =
                                (Arc)mFunction.CreateCrvBy2Points(doc, lst[i], CurveLoop1lst[j].GetEndPoint(1), CurveLoop1lst[j]);
                            CurveLoop1lst[j] = cropv1;
                            CurveLoop1lst.Insert(j + 1, cropv2);
                        }

                        if (mGeometricG.NiC(CurveLoop1lst[j]).isEllipse())
                        {
                            var cropv1 = mGeometricG.CreateEllipseBy2Points(doc, CurveLoop1lst[j].GetEndPoint(0),
                                lst[i], mGeometricG.NiC(CurveLoop1lst[j]));
                            var cropv2 = mGeometricG.CreateEllipseBy2Points(doc, lst[i], CurveLoop1lst[j].GetEndPoint(1), mGeometricG.NiC(CurveLoop1lst[j]));
                            CurveLoop1lst[j] = cropv1;
                            CurveLoop1lst.Insert(j + 1, cropv2);
                        }

                        if (mGeometricG.NiC(CurveLoop1lst[j]).isHermiteSpline())
                        {
                            var spline = CurveLoop1lst[j];
                            // The spline is split by curve parameter. Tessellated points before
                            // the split go to the first half, which then gets the point appended,
                            // and points after go to the second half, which gets the point
                            // prepended. A tessellated point whose parameter equals the split
                            // parameter goes to neither half.
                            var splitParam = spline.Project(lst[i]).Parameter;
                            var prevList = spline.Tessellate().Where(p => spline.Project(p).Parameter < splitParam).ToList();
                            prevList.Add(lst[i]);
                            var cropv1 = HermiteSpline.Create(prevList, false);
                            var nextList = spline.Tessellate().Where(p => spline.Project(p).Parameter > splitParam).ToList();
                            nextList.Insert(0,lst[i]);
                            var cropv2 = HermiteSpline.Create(nextList, false);
                            CurveLoop1lst[j] = cropv1;
                            CurveLoop1lst.Insert(j + 1, cropv2);
                        }

                        // The line is replaced by two lines that meet at the point, keeping the
                        // original start and end.
                        if (CurveLoop1lst[j].GetType() == typeof(Line))
                        {
                            var cropv1 = Line.CreateBound(CurveLoop1lst[j].GetEndPoint(0), lst[i]);
                            var cropv2 = Line.CreateBound(lst[i], CurveLoop1lst[j].GetEndPoint(1));
                            CurveLoop1lst[j] = cropv1;
                            CurveLoop1lst.Insert(j + 1, cropv2);
                        }
                    }
                }
            }
        }
    }
}
