using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using static iCurve;

namespace prjUE;

public class clEllipseEarth
{
    private iCurve WLC;
    private List<clXYZEarth> HillPoint;
    private iCurve CCR;
    private iCurve crv;
    private Document doc;

    public clEllipseEarth(Document doc1, Curve wlc1, List<clXYZEarth> HillPoint1, Curve CorrectCurveReference1,
        Curve crv1, ref List<Curve> Earth, double pStartX, XYZ pBefore)
    {
        WLC = mGeometricG.NiC(wlc1);
        HillPoint = HillPoint1;
        CCR = mGeometricG.NiC(CorrectCurveReference1);
        crv = mGeometricG.NiC(crv1);
        doc = doc1;
        // Earth receives the projected ground segments; the caller's list is replaced, not
        // appended to.
        Earth = GetProjectEarthLine(HillPoint, crv.C, CCR.C);
        for (var i = 0; i <= Earth.Count - 1; i++)
            try
            {
                // A segment that fails to convert keeps its unconverted value.
                Earth[i] = mFunction.PointsFromCrvToLn(doc, Earth[i], CCR.C, pStartX, false);
            }
            catch (Exception ex)
            {
                var mess = ex.Message;
            }
        var prec = 0.005; //точность определения попадания точек на линию
        if (Earth.Count > 0)
            if (!Information.IsNothing(pBefore))
            {
                // Only when X values agree to two decimals is the first segment stretched back to
                // start exactly at pBefore, joining it to the preceding ground.
                if (Math.Round(pBefore.X, 2) == Math.Round(Earth[0].GetEndPoint(0).X, 2))
                    Earth[0] = Line.CreateBound(pBefore, Earth[0].GetEndPoint(1));
            }

        mGeometricG.UnionOneDirectionVectors(ref Earth); //объединяем участки с одним уклоном
    }

    /// <summary>
    /// Проверяет, есть ли точка p в списке hp, если есть, то возвращает её индекс, иначе -1
    /// </summary>
    public int Count(List<clXYZEarth> hp, XYZ p)
    {
        // Returns the first match, so of two points equal within 0.01 in plan only the first index
        // is ever found.
        for (var i = 0; i <= hp.Count - 1; i++)
            if (mFunction.XYCompare(hp[i].p, p, 10, false, 0.01))
                return i;

        return -1;
    }

    /// <summary>
    /// Проверяет, есть ли точка p в списке hp, если есть, то возвращает её индекс, иначе -1
    /// </summary>
    public int Count(List<XYZ> hp, XYZ p)
    {
        for (var i = 0; i <= hp.Count - 1; i++)
            if (mFunction.XYCompare(hp[i], p, 10, false, 0.01))
                return i;

        return -1;
    }

    /// <summary>
    /// Сортирует список clXYZEarth по соответствующей кривой CorCurveRef
    /// </summary>
    public List<clXYZEarth> SortPointEarth(List<clXYZEarth> hp, Curve corCurveRef)
    {
        // The sort key is the X of the matching point in the list sorted along the curve, so hp
        // order follows corCurveRef, not survey order.
        var listPointsByCurve = mFunction.SortListPointsByCurve(doc, hp, corCurveRef, 0);
        var zipped = hp
            .Select(f =>
                new { Item = f, Ind = Count(hp, f.p), Len = listPointsByCurve[Count(hp, f.p)].p.X })
            .OrderBy(f => f.Len)
            .Select(f => f.Item).ToList();

        return zipped;
    }
    
    /// <summary>
    /// Происходит следующее:
    /// список hp сортируется аналогично кривой corCurveRef
    /// На кривой crv высчитываются точки пересечения с направляющей corCurveRef
    /// т.е. проекция на corCurveRef
    /// Если точка в списке Earth в начале или в конце не занесена в соответствующий список, то добавляется.
    /// Если на линии corCurveRef найдена точка и точка p1 имеет ближайшую z координату до точки пересечения,
    /// то занесенному p1 задают координаты x и y этой точки, а z составляющую меняют на "правильную"
    /// (z составляющую берут из списка hp)
    /// </summary>
    public List<Curve> GetProjectEarthLine(List<clXYZEarth> hp, Curve crv, Curve corCurveRef)
    {
        //упорядоченный список все точек
        hp = SortPointEarth(hp, corCurveRef);
        List<Curve> val;
        var ProjectEarthLine = new List<Curve>();
        var Earth = new List<clXYZEarth>();

        // The first and last entries are the ends of corCurveRef raised to the heights of the
        // first and last sorted survey points, so the profile spans the whole reference curve.
        Earth.Add(new clXYZEarth(mFunction.ZUp(corCurveRef.GetEndPoint(0), hp[0].p.Z), hp[0].isOnEarth));
        //перебираем все точки по списку
        for (var i = 1; i <= hp.Count - 1; i++)
            try
            {
                var p1 = hp[i].p;
                p1 = mFunction.Z0(p1);
                // The two tessellation points nearest p1 give a local direction; p1 is flattened
                // to Z 0 first and the perpendicular through it is cut with corCurveRef.
                var lstCRV = crv.Tessellate().OrderBy(t => t.DistanceTo(p1)).ToList();
                var v = (lstCRV[1] - lstCRV[0]).Normalize(); //направление быстрой линии
                var vn = new XYZ(v.Y, -v.X, 0d); //нормаль быстрой линии
                var ln = Line.CreateUnbound(p1, vn);
                var rs = mFunction.GetIntersection(doc, corCurveRef, ln); // точки пересечения с медленной линии
                if (rs.Any())
                    try
                    {
                        var p3 = new clXYZEarth(mFunction.ZUp(rs[0], hp[i].p.Z), hp[i].isOnEarth);
                        Earth.Add(p3);
                    }
                    catch (Exception ex)
                    {
                        var mes = ex.Message;
                    }
            }
            catch (Exception ex)
            {
                var mes = ex.Message;
                mes.ToString();
            }

        Earth.Add(new clXYZEarth(mFunction.ZUp(corCurveRef.GetEndPoint(1), hp[hp.Count - 1].p.Z),
            hp[hp.Count - 1].isOnEarth));

        Earth = SortPointEarth(Earth.ToList(), corCurveRef);
        // Points not on the ground are dropped only after sorting, so they still influence nothing
        // but their own removal.
        Earth = Earth.Where(f => f.isOnEarth).ToList();
        
        for (var i = 1; i <= Earth.Count - 1; i++)
            try
            {
                var pStart = Earth[i - 1].p;
                // Points closer than 0.05 to the segment start are skipped so no degenerate
                // segments are built; the loop index is advanced inside the body.
                while (pStart.DistanceTo(Earth[i].p) < 0.05 & i < Earth.Count - 1 &&
                       Earth[i - 1].isOnEarth && Earth[i].isOnEarth) i = i + 1;
                if (Earth[i].isOnEarth) ProjectEarthLine.Add(Line.CreateBound(pStart, Earth[i].p));
            }
            catch (Exception ex)
            {
                var t_mes = ex.Message;
                t_mes.ToString();
            }

        val = ProjectEarthLine;
        return val;
    }
}
