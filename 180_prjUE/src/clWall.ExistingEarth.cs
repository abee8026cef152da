/*
 * Traces the existing ground profile along the wall's base curve and turns it into lines. It also
 * holds helpers that offset point sets, measure line distances, reverse the wall's curve loops and
 * compare wall heights. SetEarthExistingLine samples the wall curve and projects each sample onto
 * topography within the view's Z range. It then passes the samples on with the linked elements,
 * re-sorts them along the curve and joins consecutive on-earth pairs through SetEarthLines or an
 * ellipse path. Finally it merges collinear neighbours in the shared ExistingEarth list. CurveBack
 * and CurveBackCyclic derive offset distances from the radii of the reference, wall and push
 * curves. GetDistanseBetween2Line and isOneSide choose between the old and new GeomUtils
 * intersection helpers by the application's version number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using FenriTro.Refactoring;
using FenriTro.Refactoring.Earth;
using FenriTro.Refactoring.Links;
using FenriTro.Refactoring.SmallFunction;

namespace prjUE;

public partial class clWall
{
    /// <summary>
    /// 设置现状线上被墙遮挡的地形线
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="ExistsElementIds"></param>
    /// <param name="V3D"></param>
    public void SetEarthExistingLine(Document doc, List<ElementId> ExistsElementIds, View V3D, List<ElementsInLink> linksExistingElements, bool alwaysShowPreviousPhase, Curve C14 = null)
    {
        // Only links that actually carry members count. With no host ids and no such links nothing
        // is traced, and ExistingEarth is left as it was.
        List<ElementsInLink> list = linksExistingElements.Where((ElementsInLink x) => x.LinkMembers.Any()).ToList();
        if (ExistsElementIds.Count == 0 && !list.Any())
        {
            return;
        }
        // The cast throws InvalidCastException when V3D is not a 3D view.
        View3D VIEWTOPOGRAPHY = (View3D)V3D;
        double boundaryTop;
        double boundaryBottom;
        // The Z range is taken over the host elements plus the link instance ids; boundaryTop is
        // later the height every sample is projected down from.
        GetTopAndBottomZOfView.Run(VIEWTOPOGRAPHY, ExistsElementIds.Concat(list.Select((ElementsInLink x) => x.LinkId)).ToList(), out boundaryTop, out boundaryBottom);
        // Without an explicit curve the wall location curve WLC is traced.
        if (Information.IsNothing(C14))
        {
            C14 = WLC;
        }
        // The curve is flipped to run the same way as CR.CorrectCurveReference, so sample order
        // and the start point used by PointsFromCrvToLn agree.
        if (mGeometricG.IsReversed(C14, CR.CorrectCurveReference))
        {
            C14 = C14.CreateReversed();
        }
        List<XYZ> list2 = new List<XYZ>();
        list2.AddRange(mGeometricG.NiC(C14).MagicTessellate(0.164042));
        if (C14.GetType() == typeof(Line))
        {
            // A straight wall also gets its midpoint as an extra sample.
            list2.Add((C14.GetEndPoint(0) + C14.GetEndPoint(1)) / 2.0);
        }
        mFunction.RemoveDuplicatAndT0T1(ref list2);
        if (C14.IsCyclic)
        {
            if (!mGeometricG.NiC(C14).isEllipse())
            {
                // Cyclic curves are ordered by angle around CenterXYZofCrvl. Taking Abs of the X
                // offset folds both halves into the range -π/2..π/2, so a point straight below the
                // centre sorts first (-π/2) and one straight above sorts last (π/2).
                list2 = list2.OrderBy((XYZ n) => Math.Atan2(n.Y - CenterXYZofCrvl.Y, Math.Abs(n.X - CenterXYZofCrvl.X))).ToList();
            }
            else
            {
                list2 = list2.OrderBy((XYZ n) => TGV(Math.Abs(Math.Atan2(n.Y - CenterXYZofCrvl.Y, Math.Abs(n.X - CenterXYZofCrvl.X))))).ToList();
            }
        }
        else
        {
            // Open curves are ordered by increasing X.
            list2 = list2.OrderBy((XYZ n) => n.X).ToList();
        }
        List<clXYZEarth> XYZEarth = new List<clXYZEarth>();
        // Topography edges and the existing elements are made visible in V3D while points are
        // projected. The elements are hidden again with a rolled-back subtransaction after the
        // loop, and the edges are switched off once the linked elements are processed.
        clSwichVisibleTopoEdge ss = new clSwichVisibleTopoEdge(doc, V3D);
        ss.TOPOEdgeSwitchON();
        EVSwitchers sisElevations = new EVSwitchers(ExistsElementIds, V3D);
        sisElevations.VisibleOnn();
        List<EarthPoint> allPs = new List<EarthPoint>();
        int num = list2.Count - 1;
        for (int i = 0; i <= num; i++)
        {
            // Each sample is projected from boundaryTop onto the surface. On a miss the flat
            // sample is kept with onEarth false, so it later breaks the profile.
            XYZ onEarth = GetPointOnTopoSurface.Run(list2[i], -1, boundaryTop, ExistsElementIds, V3D);
            if (Information.IsNothing(onEarth))
            {
                allPs.Add(new EarthPoint(list2[i], onEarth: false));
            }
            else
            {
                allPs.Add(new EarthPoint(onEarth, onEarth: true));
            }
        }
        sisElevations.VisibleOffWithRollbackSubTransaction();
        // The samples, together with the linked existing elements, are handed on before allPs is
        // read back into XYZEarth.
        GetPointsOnElementsNearWalls.RunExisting(allPs, V3D, boundaryTop, list2, linksExistingElements, alwaysShowPreviousPhase);
        XYZEarth = allPs.Select((EarthPoint f) => new clXYZEarth(f.Point, f.OnEarth)).ToList();
        ss.TOPOEdgeSwitchOFF();
        // Identical points are removed and the list re-sorted with the same angle or X rule,
        // because projection has changed the coordinates.
        mFunction.DelIdenticalPoints(ref XYZEarth, true);
        if (C14.IsCyclic)
        {
            if (!mGeometricG.NiC(C14).isEllipse())
            {
                XYZEarth = XYZEarth.OrderBy((clXYZEarth v) => Math.Atan2(v.p.Y - CenterXYZofCrvl.Y, Math.Abs(v.p.X - CenterXYZofCrvl.X))).ToList();
            }
            else
            {
                XYZEarth = XYZEarth.OrderBy((clXYZEarth v) => TGV(Math.Abs(Math.Atan2(v.p.Y - CenterXYZofCrvl.Y, Math.Abs(v.p.X - CenterXYZofCrvl.X))))).ToList();
            }
        }
        else
        {
            XYZEarth = XYZEarth.OrderBy((clXYZEarth v) => v.p.X).ToList();
        }
        // Only pairs whose points are both on earth become a segment. For example, flags T,T,F,T,T
        // give segments 0–1 and 3–4 only. New segments are appended to ExistingEarth, which is not
        // cleared here.
        int num2 = XYZEarth.Count - 2;
        for (int j = 0; j <= num2; j = checked(j + 1))
        {
            if (!XYZEarth[j].isOnEarth || !XYZEarth[checked(j + 1)].isOnEarth)
            {
                continue;
            }
            if (!mGeometricG.NiC(C14).isEllipse())
            {
                // Lines and arcs go through SetEarthLines with bStartXExist true, so pStartXExist
                // is used as the start reference.
                Line line = SetEarthLines(doc, XYZEarth[j].p, XYZEarth[checked(j + 1)].p, C14, true);
                if (!Information.IsNothing(line))
                {
                    ExistingEarth.Add(line);
                }
            }
            else
            {
                Curve curve = null;
                try
                {
                    // For an ellipse, a partial ellipse is built between the flattened points and
                    // turned into a spline. Any exception is swallowed, leaving curve null, and
                    // that pair is skipped.
                    curve = mGeometricG.CreateEllipseBy2Points(doc, mFunction.Z0(XYZEarth[j].p), mFunction.Z0(XYZEarth[checked(j + 1)].p), mGeometricG.NiC(C14));
                    iCurve iCurve2 = mGeometricG.NiC(curve);
                    curve = (Curve)iCurve2.ToSpline();
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    Exception exception = ex;
                    ProjectData.ClearProjectError();
                }
                if (Information.IsNothing(curve))
                {
                    continue;
                }
                // The spline is mapped to a line against the wall spline; its XY end points are
                // kept while the two sample Z values are restored, giving a sloped chord.
                HermiteSpline hermiteSpline = (HermiteSpline)mFunction.PointsFromCrvToLn(doc, curve, (Curve)mGeometricG.NiC(C14).ToSpline(), pStartXExist);
                XYZ p = new XYZ(((HermiteSpline)hermiteSpline).GetEndPoint(0).X, ((HermiteSpline)hermiteSpline).GetEndPoint(0).Y, XYZEarth[j].p.Z);
                XYZ p2 = new XYZ(((HermiteSpline)hermiteSpline).GetEndPoint(1).X, ((HermiteSpline)hermiteSpline).GetEndPoint(1).Y, XYZEarth[checked(j + 1)].p.Z);
                Line line2 = Line.CreateBound(p, p2);
                if (!Information.IsNothing(line2))
                {
                    ExistingEarth.Add(line2);
                }
            }
        }
        // Walks backwards so RemoveAt never shifts an index still to be visited. A segment is
        // merged into its predecessor when its start equals the predecessor's end (3 decimals) and
        // their directions match (10 decimals); for example, collinear A–B and B–C become A–C.
        int num3 = ExistingEarth.Count - 2;
        for (int num4 = num3; num4 >= 0; num4 = checked(num4 + -1))
        {
            if (mFunction.XYZCompare(ExistingEarth[checked(num4 + 1)].GetEndPoint(0), ExistingEarth[num4].GetEndPoint(1), 3))
            {
                Line line3 = (Line)ExistingEarth[num4];
                Line line4 = (Line)ExistingEarth[checked(num4 + 1)];
                if (mFunction.XYZCompare(line3.Direction.Normalize(), line4.Direction.Normalize(), 10))
                {
                    ExistingEarth[num4] = Line.CreateBound(ExistingEarth[num4].GetEndPoint(0), ExistingEarth[checked(num4 + 1)].GetEndPoint(1));
                    ExistingEarth.RemoveAt(checked(num4 + 1));
                }
            }
        }
    }

    /// <summary>
    /// 获取绘制墙边线端点
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="p"></param>
    /// <param name="tripl"></param>
    /// <param name="maxZ"></param>
    /// <param name="minZ"></param>
    /// <returns></returns>
    public XYZ GetCoordinateEndPoint(Document doc, XYZ p, List<clTriple> tripl, double maxZ, double minZ, bool isdraw = false)
    {
        // Returns the first hit of the vertical segment from maxZ to minZ through p's XY against
        // the triangles, in list order. It returns null when the list is empty or no triangle is
        // hit.
        if (tripl.Count == 0)
        {
            return null;
        }
        XYZ p2 = mFunction.Z0(p);

        foreach (clTriple tr in tripl)
        {
            XYZ up = mLinePlane.LineTrianglePlaneIntersection(tr, new XYZ(p.X, p.Y, maxZ), new XYZ(p.X, p.Y, minZ));
            if (!Information.IsNothing(up))
            {
                return up;
            }
        }
        return null;
    }

    /// <summary>
    /// 根据当前墙与实际墙位置关系的判断，得到挨着当前墙生成的周围环境对象而往后推移的长度
    /// </summary>
    /// <param name="arPush"></param>
    /// <param name="ValidationArea">当前半径与实际半径的相差长度</param>
    /// <returns></returns>
    public double CurveBackCyclic(Document doc, Arc arPush, double ValidationArea)
    {
        // The eight branches cover every sign and radius combination, so the default 0 survives
        // only for NaN input. For ValidationArea ≥ 0 the result is arc.R − push.R when the
        // reference radius is at least the push radius, else ValidationArea. For ValidationArea <
        // 0 with push.R ≥ wall.R it is |arc.R − push.R|, and otherwise ValidationArea. Example:
        // 0.5, ref 10, push 9, wall 8 gives 1.
        double result = default(double);
        Arc arc = (Arc)CR.CorrectCurveReference;
        Arc arc2 = (Arc)WLC;
        if (ValidationArea >= 0.0 && arPush.Radius >= arc2.Radius && arc.Radius >= arPush.Radius)
        {
            ValidationArea = arc.Radius - arPush.Radius;
            result = ValidationArea;
        }
        else if (ValidationArea >= 0.0 && arPush.Radius >= arc2.Radius && arc.Radius < arPush.Radius)
        {
            result = ValidationArea;
        }
        else if (ValidationArea >= 0.0 && arPush.Radius < arc2.Radius && arc.Radius >= arPush.Radius)
        {
            ValidationArea = arc.Radius - arPush.Radius;
            result = ValidationArea;
        }
        else if (ValidationArea >= 0.0 && arPush.Radius < arc2.Radius && arc.Radius < arPush.Radius)
        {
            result = ValidationArea;
        }
        else if (ValidationArea < 0.0 && arPush.Radius >= arc2.Radius && arc.Radius >= arPush.Radius)
        {
            ValidationArea = arc.Radius - arPush.Radius;
            result = ValidationArea;
        }
        else if (ValidationArea < 0.0 && arPush.Radius >= arc2.Radius && arc.Radius < arPush.Radius)
        {
            ValidationArea = arPush.Radius - arc.Radius;
            result = ValidationArea;
        }
        else if (ValidationArea < 0.0 && arPush.Radius < arc2.Radius && arc.Radius >= arPush.Radius)
        {
            result = ValidationArea;
        }
        else if (ValidationArea < 0.0 && arPush.Radius < arc2.Radius && arc.Radius < arPush.Radius)
        {
            result = ValidationArea;
        }
        return result;
    }

    /// <summary>
    /// 根据当前墙与实际墙位置关系的判断，得到挨着当前墙生成的周围环境对象而往后推移的长度
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="InsidePoints"></param>
    /// <param name="ValidationArea">墙的主方向坐标判断</param>
    /// <param name="cz0">原始建筑边线</param>
    public void CurveBack(Document doc, ref List<clXYZEarth> InsidePoints, double ValidationArea, Curve cz0)
    {
        // Arc walls: zero becomes push.R − wall.R. Otherwise the magnitude shrinks by |wall.R −
        // push.R| when push and reference lie on the same side of the wall radius, and grows when
        // they lie on opposite sides; the sign of ValidationArea is kept. Example: 2 with wall 10,
        // push 9 and ref 8 gives 1·(2 − 1) = 1.
        if (WLC.IsCyclic)
        {
            Arc arc = (Arc)cz0;
            Arc arPush = (Arc)CrvZ0;
            Arc arc2 = (Arc)WLC;
            int num = 1;
            num = ((ValidationArea > 0.0) ? 1 : (-1));
            if (ValidationArea == 0.0)
            {
                ValidationArea = 0.0 - arc2.Radius + arPush.Radius;
            }
            else if (arPush.Radius < arc2.Radius)
            {
                if (arc.Radius < arc2.Radius)
                {
                    ValidationArea = num * (Math.Abs(ValidationArea) - Math.Abs(arc2.Radius - arPush.Radius));
                }
                else
                {
                    ValidationArea = num * (Math.Abs(ValidationArea) + Math.Abs(arc2.Radius - arPush.Radius));
                }
            }
            else if (arc.Radius < arc2.Radius)
            {
                ValidationArea = num * (Math.Abs(ValidationArea) + Math.Abs(arc2.Radius - arPush.Radius));
            }
            else
            {
                ValidationArea = num * (Math.Abs(ValidationArea) - Math.Abs(arc2.Radius - arPush.Radius));
            }
        }
        else
        {
            Line line = (Line)cz0;
            Line line2 = (Line)CrvZ0;
            int num2 = ((!(ValidationArea >= 0.0)) ? -1 : 1);
            // Straight walls: the magnitude grows by half the wall width when isOneSide returns 1
            // and shrinks when it returns −1. Example: −1 with WallWidth 0.6 and isOneSide 1 gives
            // −(1 + 0.3) = −1.3.
            double num3 = WallWidth / 2.0;
            ValidationArea = num2 * (Math.Abs(ValidationArea) + isOneSide(line2, line) * num3);
        }
        int num4 = InsidePoints.Count - 1;
        for (int i = 0; i <= num4; i = checked(i + 1))
        {
            // Every point is replaced in place by its perpendicular offset from cz0 at the final
            // distance.
            InsidePoints[i] = mFunction.GetPerpendicularPoint(doc, InsidePoints[i], ValidationArea, cz0, "CurveBack");
        }
    }

    /// <summary>
    /// 取得两线的距离
    /// </summary>
    /// <param name="lRef"></param>
    /// <returns></returns>
    public double GetDistanseBetween2Line(Line lRef)
    {
        // Both lines pass through CurveUp at 0.0 and are rebuilt as unbound lines that use only
        // their XY direction.
        lRef = (Line)mFunction.CurveUp(lRef, 0.0, "GetDistanseBetween2Line");
        XYZ xYZ = new XYZ(lRef.GetEndPoint(1).X - lRef.GetEndPoint(0).X, lRef.GetEndPoint(1).Y - lRef.GetEndPoint(0).Y, 0.0);
        Line line = Line.CreateUnbound(lRef.Origin, xYZ.Normalize());


        Line wallLine = (Line)mFunction.CurveUp(WLC, 0.0, "GetDistanseBetween2Line");
        XYZ xYZ2 = new XYZ(wallLine.GetEndPoint(1).X - wallLine.GetEndPoint(0).X, wallLine.GetEndPoint(1).Y - wallLine.GetEndPoint(0).Y, 0.0);
        Line line2 = Line.CreateUnbound(wallLine.Origin, xYZ2.Normalize());


        // The rotation is about the Z axis through the coordinate origin, so line3 runs
        // perpendicular to the wall line. Its hits on lRef and on the wall line are then measured;
        // for a wall on y = 0 and a parallel lRef on y = 3 the result is 3.
        Transform transform = Transform.CreateRotation(XYZ.BasisZ, Math.PI / 2.0);
        Line line3 = (Line)line2.CreateTransformed(transform);


        XYZ result = null;
        // Versions below 2027 use GetCurvesPointsOld, all others GetCurvesPointsNew. The first
        // returned point is taken.
        if (int.Parse(doc.Application.VersionNumber) < 2027)
        {
            result = GeomUtils.GetCurvesPointsOld(line3, line)[0];
        }
        else
        {
            result = GeomUtils.GetCurvesPointsNew(line3, line)[0];
        }


        XYZ result2 = null;
        if (int.Parse(doc.Application.VersionNumber) < 2027)
        {
            result2 = GeomUtils.GetCurvesPointsOld(line3, line2)[0];
        }
        else
        {
            result2 = GeomUtils.GetCurvesPointsNew(line3, line2)[0];
        }


        return result.DistanceTo(result2);
    }

    /// <summary>
    /// 判断线段07是否在当前墙的一侧
    /// </summary>
    /// <param name="lref"></param>
    /// <param name="lpush"></param>
    /// <returns></returns>
    public int isOneSide(Line lref, Line lpush)
    {
        // Joins lref's start to lpush's start at Z 0 and returns 1 if that segment crosses the
        // wall curve. It then tries lref's end the same way, and returns −1 when neither crosses.
        // This uses the class's doc field, not a parameter.
        XYZ p = mFunction.Z0(lref.GetEndPoint(0));
        XYZ p2 = mFunction.Z0(lpush.GetEndPoint(0));
        Line line = Line.CreateBound(p, p2);


        List<XYZ> list = new List<XYZ>();
        if (int.Parse(doc.Application.VersionNumber) < 2027)
        {
            list = GeomUtils.GetCurvesPointsOld(line, mFunction.CurveUp(WLC, 0.0, "isOneSide"));
        }
        else
        {
            list = GeomUtils.GetCurvesPointsNew(line, mFunction.CurveUp(WLC, 0.0, "isOneSide"));
        }


        bool flag = list.Any();
        if (flag)
        {
            return 1;
        }
        p = mFunction.Z0(lref.GetEndPoint(1));
        Line line2 = Line.CreateBound(p, p2);


        List<XYZ> list2 = new List<XYZ>();
        if (int.Parse(doc.Application.VersionNumber) < 2027)
        {
            list2 = GeomUtils.GetCurvesPointsOld(line2, mFunction.CurveUp(WLC, 0.0, "isOneSide"));
        }
        else
        {
            list2 = GeomUtils.GetCurvesPointsNew(line2, mFunction.CurveUp(WLC, 0.0, "isOneSide"));
        }


        bool flag2 = list2.Any();
        if (flag2)
        {
            return 1;
        }


        return -1;
    }

    /// <summary>
    /// 两点连线生成直线
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="p0"></param>
    /// <param name="p1"></param>
    /// <param name="crvZ0"></param>
    private Line SetEarthLines(Document doc, XYZ p0, XYZ p1, Curve crvZ0, bool bStartXExist = false)
    {
        bool flag = false;
        Curve curve = null;
        // For a cyclic wall, a curve of the same kind is built between the flattened points.
        // Failure is swallowed and yields null.
        if (crvZ0.IsCyclic)
        {
            try
            {
                curve = mFunction.CreateCrvBy2Points(doc, mFunction.Z0(p0), mFunction.Z0(p1), crvZ0);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception ex2 = ex;
                ProjectData.ClearProjectError();
            }
            if (Information.IsNothing(curve))
            {
                return null;
            }
        }
        else if (!mFunction.XYCompare(p0, p1, 10))
        {
            curve = Line.CreateBound(mFunction.Z0(p0), mFunction.Z0(p1));
        }
        else
        {
            // Points equal in XY (10 decimals) cannot form a plan line, so a 10-unit helper line
            // along X is used and flag set. Both outputs then take the mapped start point, giving
            // a vertical segment from p0.Z to p1.Z.
            curve = Line.CreateBound(mFunction.Z0(p0), mFunction.Z0(p0 + new XYZ(10.0, 0.0, 0.0)));
            flag = true;
        }
        if (mGeometricG.IsReversed(CR.CorrectCurveReference, curve))
        {
        }
        Line line;
        // The mapped line uses pStartX for new ground and pStartXExist for existing ground. The
        // result Z values come from p0 and p1.
        if (!bStartXExist)
        {
            line = (Line)mFunction.PointsFromCrvToLn(doc, curve, crvZ0, pStartX);
        }
        else
        {
            line = (Line)mFunction.PointsFromCrvToLn(doc, curve, crvZ0, pStartXExist);
        }
        XYZ p2 = new XYZ(line.GetEndPoint(0).X, line.GetEndPoint(0).Y, p0.Z);
        XYZ p3;
        if (!flag)
        {
            p3 = new XYZ(line.GetEndPoint(1).X, line.GetEndPoint(1).Y, p1.Z);
        }
        else
        {
            p3 = new XYZ(line.GetEndPoint(0).X, line.GetEndPoint(0).Y, p1.Z);
        }
        Line result = Line.CreateBound(p2, p3);
        return result;
    }

    /// <summary>
    /// 判斷墙是否顺時針， 逆時針方向
    /// </summary>
    public void CRVLSReversed()
    {
        // WLC is flipped unless isTorc. Each loop keeps its first curve first but runs backwards:
        // c0,c1,c2,c3 becomes r(c0),r(c3),r(c2),r(c1), which stays continuous because r(c0) ends
        // where c3 ended.
        List<CurveLoop> list = new List<CurveLoop>();
        if (!isTorc)
        {
            WLC = WLC.CreateReversed();
        }
        int num = crvls.ToList().Count - 1;
        for (int i = 0; i <= num; i = checked(i + 1))
        {
            CurveLoop curveLoop = new CurveLoop();
            curveLoop.Append(crvls.ToList()[i].ToList()[0].CreateReversed());
            int num2 = crvls.ToList()[i].Count() - 1;
            for (int num3 = num2; num3 >= 1; num3 = checked(num3 + -1))
            {
                curveLoop.Append(crvls.ToList()[i].ToList()[num3].CreateReversed());
            }
            list.Insert(list.Count, curveLoop);
        }
        crvls = list;
    }

    /// <summary>
    /// 获取墙的最高点和最低点
    /// </summary>
    /// <param name="maxZ"></param>
    /// <param name="minZ"></param>
    public void GetMaxMinZ(ref double maxZ, ref double minZ)
    {
        // Only the first loop is read, and only its start points; in a closed loop each end is the
        // next curve's start, so every vertex is covered.
        maxZ = crvls[0].Select((Curve f) => f.GetEndPoint(0).Z).Max();
        minZ = crvls[0].Select((Curve f) => f.GetEndPoint(0).Z).Min();
    }

    public bool FirstWallAboveSecondWall(clWall SecondWall)
    {
        double maxZ = default(double);
        double minZ = default(double);
        GetMaxMinZ(ref maxZ, ref minZ);
        double maxZ2 = default(double);
        double minZ2 = default(double);
        SecondWall.GetMaxMinZ(ref maxZ2, ref minZ2);
        // Returns false when the two height ranges overlap or merely touch, e.g. [0,3] and [3,6].
        // It returns true whenever they are disjoint, whichever wall is higher.
        if ((maxZ >= maxZ2 && minZ <= maxZ2) || (maxZ >= minZ2 && minZ <= minZ2))
        {
            return false;
        }
        if ((maxZ2 >= maxZ && minZ2 <= maxZ) || (maxZ2 >= minZ && minZ2 <= minZ))
        {
            return false;
        }
        return true;
    }
}
