/*
 * Static point and curve helpers for Revit geometry. Point lists are rounded, deduplicated and
 * thinned by distance. Curve lists are put into end-to-start order, split into connected loops and
 * turned into model lines. OrderCurves and GetCurveLoops both rework the list they are given in
 * place, so callers that need the input kept pass a copy, as WallProfileBuilder.BuildLoop does.
 * CreateModelCurves opens its own transaction only when the document is not already modifiable,
 * and for lines it uses GetCurveNormal to build each sketch plane.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class CurveUtils
{
    /// <summary>
    /// Greedy thinning: each surviving point removes every later point closer than flk. The index
    /// only advances once a point has no neighbour left, so the recheck sees the shortened list.
    /// Example with flk 0.1 on x = 1, 1.08, 1.16, 3: 1.08 is removed, but 1.16 stays because it is
    /// 0.16 from 1, giving 1, 1.16, 3. With flk at zero or below, no distance qualifies and the
    /// filtered list is returned as is.
    /// </summary>
    static public List<XYZ> RemoveClosePoints(List<XYZ> listFrmPointToCheck, double flk)
    {
        if (!CollectionChecks.HasItems(listFrmPointToCheck))
        {
            return new List<XYZ>();
        }

        // 0 0 0 형태의 좌표가 아닌 좌표만 필터링
        listFrmPointToCheck = listFrmPointToCheck.Where(o => !o.IsAlmostEqualToNormalized(XYZ.Zero)).ToList();

        int i = 0;
        while (i < listFrmPointToCheck.Count)
        {
            // The match includes point i itself at distance 0, so a count above one means real
            // neighbours. Points before i cannot appear here, because they would already have
            // removed point i.
            var list = listFrmPointToCheck.Where(o => o.DistanceTo(listFrmPointToCheck[i]) < flk).ToList();
            if (list.Count > 1)
            {
                for (int i_list = 1; i_list < list.Count; i_list++)
                {
                    listFrmPointToCheck.Remove(list[i_list]);
                }
            }
            else
            {
                i++;
            }
        }

        return listFrmPointToCheck;
    }

    /// <summary>
    /// Deduplicates by text: each point is printed with nine decimals and exact string duplicates
    /// are dropped, keeping the first one in its original order. For example (1.0000000001, 2, 3)
    /// and (1.0000000004, 2, 3) both print as 1.000000000/2.000000000/3.000000000 and yield one
    /// point. The round trip also rounds every returned coordinate to nine places.
    /// </summary>
    static public List<XYZ> ParseDistinctPoints(IList<XYZ> listFrmPointToCheck)
    {
        if (listFrmPointToCheck.Count.Equals(0))
        {
            return new List<XYZ>();
        }

        // 0 0 0 형태의 좌표가 아닌 좌표만 필터링
        listFrmPointToCheck = listFrmPointToCheck.Where(o => !o.IsAlmostEqualToNormalized(XYZ.Zero)).ToList();

        // F9 formatting uses InvariantCulture, as the parsing below does.
        List<string> strent_point_formatted_short = listFrmPointToCheck.AsParallel().AsOrdered().Select(o => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F9}/{1:F9}/{2:F9}", o.X, o.Y, o.Z)).ToList();
        strent_point_formatted_short = strent_point_formatted_short.Distinct().Select(o => o.Trim()).Select(o => o.Trim('/')).ToList();

        List<XYZ> listPoint = new List<XYZ>();
        foreach (string frmPoint in strent_point_formatted_short)
        {
            // The slash only separates fields and a minus sign stays with its number, so parts
            // holds x, y and z in that order.
            List<string> parts = frmPoint.Split(new[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
            double x = double.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
            double y = double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
            double z = double.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture);
            XYZ point = new XYZ(x, y, z);

            listPoint.Add(point);
        }
        return listPoint;
    }

    /// <summary>
    /// Unlike RemoveClosePoints, this compares only neighbours in list order and drops the earlier
    /// point of a close pair. Fewer than two non-zero points give an empty list, not the single
    /// point.
    /// </summary>
    static public List<XYZ> MergeNearPoints(List<XYZ> listFrmMergedPoint, double flk)
    {
        if (CollectionChecks.HasItems(listFrmMergedPoint))
        {
            // 0 0 0 형태의 좌표가 아닌 좌표만 필터링
            listFrmMergedPoint = listFrmMergedPoint.Where(point => !point.IsAlmostEqualToNormalized(XYZ.Zero)).ToList();

            if (listFrmMergedPoint.Count < 2)
            {
                return new List<XYZ>();
            }

            int index = 0;
            while (index < listFrmMergedPoint.Count - 1)
            {
                // Rounding to nine places means a distance within rounding noise below flk counts
                // as not near.
                double dist = Math.Round(listFrmMergedPoint[index].DistanceTo(listFrmMergedPoint[index + 1]), 9);

                if (dist < flk)
                {
                    listFrmMergedPoint.RemoveAt(index);
                    // Stepping back re-compares the same slot with its new neighbour; at index 0
                    // the step goes to -1 and the increment returns it to 0. Example with flk 0.1
                    // on x = 1, 1.05, 2: 1 is removed, then 1.05 against 2 is kept.
                    index--;
                }
                index++;
            }
            return listFrmMergedPoint;
        }
        else
        {
            return new List<XYZ>();
        }
    }

    /// <summary>
    /// Rounding and deduplication come first, so the distance thinning works on nine-place
    /// coordinates in first-seen order.
    /// </summary>
    static public List<XYZ> CleanPoints(List<XYZ> list_point, double flk)
    {
        List<XYZ> list_all_point = ParseDistinctPoints(list_point);
        List<XYZ> listMergedPoint = RemoveClosePoints(list_all_point, flk);

        return listMergedPoint;
    }

    /// <summary>
    /// Reorders the list in place so that each curve's end meets the next curve's start, and
    /// returns the same list. At each position i it looks among later curves for one starting at
    /// curve i's end and swaps it to i+1, or for one ending there and puts it reversed at i+1. If
    /// none is found the chain breaks, and the search resumes from whatever curve sits at i+1.
    /// </summary>
    static public List<Curve> OrderCurves(List<Curve> listCurveInDicOriginFiltered)
    {
        if (listCurveInDicOriginFiltered.Count.Equals(0) || listCurveInDicOriginFiltered.Count.Equals(1))
        {
            return listCurveInDicOriginFiltered;
        }

        // Join tolerance: a twelfth of a foot divided by 16, about 0.0052, which is 1/16 inch in
        // feet.
        double nRevitFootFLK = (1.0 / 12.0) / 16.0;
        bool bFirstReversed = false;
        for (int i = 0; i < listCurveInDicOriginFiltered.Count; i++)
        {
            bool bSort = false;

            XYZ xyz_cmp = listCurveInDicOriginFiltered[i].GetEndPoint(1);
            for (int j = i + 1; j < listCurveInDicOriginFiltered.Count; j++)
            {
                XYZ xyz_cur = listCurveInDicOriginFiltered[j].GetEndPoint(0);
                if (nRevitFootFLK > xyz_cur.DistanceTo(xyz_cmp))
                {
                    if (i + 1 != j)
                    {
                        Curve c = listCurveInDicOriginFiltered[i + 1];
                        listCurveInDicOriginFiltered[i + 1] = listCurveInDicOriginFiltered[j];
                        listCurveInDicOriginFiltered[j] = c;
                    }
                    bSort = true;
                    break;
                }
                else
                {
                    xyz_cur = listCurveInDicOriginFiltered[j].GetEndPoint(1);
                    if (nRevitFootFLK > xyz_cur.DistanceTo(xyz_cmp))
                    {
                        // A successor that runs backwards is stored as its reversed copy; when it
                        // came from beyond i+1, the displaced curve moves to slot j unreversed.
                        if (i + 1 == j)
                        {
                            listCurveInDicOriginFiltered[i + 1] = listCurveInDicOriginFiltered[j].CreateReversed();
                        }
                        else
                        {
                            Curve c = listCurveInDicOriginFiltered[i + 1];
                            listCurveInDicOriginFiltered[i + 1] = listCurveInDicOriginFiltered[j].CreateReversed();
                            listCurveInDicOriginFiltered[j] = c;
                        }
                        bSort = true;
                        break;
                    }
                }
            }

            // If the first curve has no successor, it is reversed and retried once from its other
            // end; a second failure leaves it as is and moves on.
            if (i.Equals(0))
            {
                if (!bSort && !bFirstReversed)
                {
                    bFirstReversed = true;
                    listCurveInDicOriginFiltered[i] = listCurveInDicOriginFiltered[i].CreateReversed();
                    // Decrementing before continue makes the loop increment land on 0 again.
                    i--; continue;
                }
            }
        }
        return listCurveInDicOriginFiltered;
    }

    /// <summary>
    /// Creates one model curve for each curve whose two end points differ. A curve whose creation
    /// throws is reported in a warning dialog and skipped, so the result can be shorter than the
    /// input.
    /// </summary>
    static public List<ModelCurve> CreateModelCurves(Document document, List<Curve> list_curve, string stLineStyle)
    {
        list_curve = list_curve.Where(curve => !curve.GetEndPoint(0).Equals(curve.GetEndPoint(1))).ToList();

        List<ModelCurve> list_model_curve_ret = new List<ModelCurve>();

        ModelCurve l_model_curve = null;

        using (Transaction t = new Transaction(document))
        {
            // Inside a caller's open transaction the document is already modifiable, so this one
            // never starts and the HasStarted check below skips the commit.
            if (!document.IsModifiable) t.Start("커튼월 박스 생성 트랜젝션");

            foreach (Curve curve in list_curve)
            {
                try
                {
                    Autodesk.Revit.DB.Plane plane = null;
                    if (curve is Arc)
                    {
                        // Arcs get a horizontal plane through their centre.
                        plane = Autodesk.Revit.DB.Plane.CreateByOriginAndBasis((curve as Arc).Center, XYZ.BasisX, XYZ.BasisY);
                    }
                    else if (curve is Line)
                    {
                        // For a line, the plane contains the line and uses a normal perpendicular
                        // to it.
                        plane = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(GetCurveNormal(curve), curve.GetEndPoint(0));
                    }
                    else if (curve is HermiteSpline)
                    {
                        CurveLoop curveLoop = CurveLoop.Create(new List<Curve>() { curve });
                        plane = curveLoop.GetPlane();
                    }

                    l_model_curve = document.Create.NewModelCurve(curve, SketchPlane.Create(document, plane));
                    list_model_curve_ret.Add(l_model_curve);
                }
                catch (Exception ex)
                {
                    var window = new TaskDialog("Error : 모델 선 생성")
                    {
                        MainContent = "모델 선을 생성하는 중 오류가 발생하였습니다. Error Log : " + ex.Message,
                        MainIcon = TaskDialogIcon.TaskDialogIconWarning
                    };
                    window.Show();
                }
            }

            if (!string.IsNullOrEmpty(stLineStyle))
            {
                // The first graphics style whose name matches exactly is used; with no match, the
                // curves keep their default style.
                GraphicsStyle graphicsStyle = new FilteredElementCollector(document).OfClass(typeof(GraphicsStyle)).Where(item => item.Name.Equals(stLineStyle)).Cast<GraphicsStyle>().FirstOrDefault();
                if (graphicsStyle != null)
                {
                    try
                    {
                        // An exception on any curve ends this loop and is ignored, so later curves
                        // keep their default style.
                        foreach (ModelCurve model_curve in list_model_curve_ret)
                        {
                            model_curve.LineStyle = graphicsStyle;
                        }
                    }
                    catch
                    {

                    }
                }
            }
            if (t.HasStarted()) t.Commit();
        }
        return list_model_curve_ret;
    }

    /// <summary>
    /// Returns a unit vector perpendicular to the chord from the first to the last tessellation
    /// point. Two points mean a straight segment, which is crossed with Z to get a horizontal
    /// normal: chord (1,0,0) gives (0,-1,0). A vertical chord, with X and Y adding up to 1e-9 or
    /// less, is crossed with Y instead: (0,0,1) gives (-1,0,0).
    /// </summary>
    static public XYZ GetCurveNormal(Curve curve)
    {
        List<XYZ> list_point = curve.Tessellate().ToList();

        int nCount = list_point.Count();
        XYZ vector_dir = list_point.Last() - list_point.First();

        XYZ vector_normal = null;
        if (nCount.Equals(2))
        {
            double flkValue = Math.Abs(vector_dir.X) + Math.Abs(vector_dir.Y);
            XYZ vector_check = (flkValue > 1e-9) ? XYZ.BasisZ : XYZ.BasisY;
            vector_normal = vector_dir.CrossProduct(vector_check).Normalize();
        }
        else
        {
            // For curved input, the chord is crossed with the vector from the first point to each
            // interior point, and the first non-zero product is normalised; i = 0 always gives
            // zero. If every product is zero, the last zero-length one is returned.
            for (int i = 0; i < nCount - 1; i++)
            {
                XYZ vector_crs = list_point[i] - list_point.First();
                vector_normal = vector_dir.CrossProduct(vector_crs);
                if(!vector_normal.IsZeroLength())
                {
                    vector_normal = vector_normal.Normalize();
                    break;
                }
            }
        }
        return vector_normal;
    }

    /// <summary>
    /// Lazy iterator that empties the given list as it is enumerated. Each loop starts from the
    /// first remaining curve and grows at either end until nothing more attaches. Curves are not
    /// reversed here.
    /// </summary>
    static public IEnumerable<CurveLoop> GetCurveLoops(List<Curve> listCurve)
    {
        List<Curve> curves = listCurve;
        while (curves.Count > 0)
        {
            List<Curve> curve_loop_list = new List<Curve>() { curves.First() };
            curves.RemoveAt(0);

            while (TryChainCurve(curves, curve_loop_list))
            {
            }

            yield return CurveLoop.Create(curve_loop_list);
        }
        yield break;
    }

    /// <summary>
    /// Moves at most one curve per call into listCurveCollect. The curve is appended when its start
    /// lies within 0.0001 of the chain's end, and prepended when its end lies within 0.0001 of the
    /// chain's start. Returning right after the removal stops the foreach before it runs over the
    /// changed list.
    /// </summary>
    static public bool TryChainCurve(List<Curve> listCurve, List<Curve> listCurveCollect)
    {
        var curve_first = listCurveCollect.First();
        var curve_last = listCurveCollect.Last();

        foreach (var curve in listCurve)
        {
            if (curve_last.GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)) < 0.0001)
            {
                listCurveCollect.Add(curve);
                listCurve.Remove(curve);
                return true;
            }

            if (curve_first.GetEndPoint(0).DistanceTo(curve.GetEndPoint(1)) < 0.0001)
            {
                listCurveCollect.Insert(0, curve);
                listCurve.Remove(curve);
                return true;
            }
        }
        return false;
    }
}
