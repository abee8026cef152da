/*
 * Static geometry helpers for a Revit add-in. They merge touching lines and concentric arcs,
 * reduce a wall's profile loops to one horizontal curve, convert between arc and ellipse angles,
 * regroup stacked walls and chains of wall sections, and test points against curves and
 * rectangles. The main path starts from a wall or reference and its curve loops. For non-cyclic
 * walls the loops pass through ArcOrSplineToLine, then all go through Normalize4 and into
 * GetHorizontalCurve. That method returns an ellipse offset, a line between the farthest points,
 * or an arc rebuilt by GetBottomCurveArc, UnionArc and GetStartAngle. The class keeps no state,
 * but several methods rewrite lists the caller passes by ref, and document-changing calls such as
 * MakeGroup need the caller's open transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Arc = Autodesk.Revit.DB.Arc;
using Autodesk.Revit.DB.Structure;
using Line = Autodesk.Revit.DB.Line;
using Transform = Autodesk.Revit.DB.Transform;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace prjUE
{
    public static class mGeometricG
    {
    /// <summary>
    /// Joins two lines into the single bound line between their two farthest endpoints, one from
    /// each line. Example: ln1 (0,0)-(2,0) and ln2 (1,0)-(5,0) give d0=1, d1=5, d2=1, d3=3, so the
    /// result runs from (0,0) to (5,0). For overlapping collinear segments this is the span
    /// covering both.
    /// </summary>
    public static Line UnionLine(Line ln1, Line ln2, Document doc)
    {
        double d0 = ln1.GetEndPoint(0).DistanceTo(ln2.GetEndPoint(0));
        double d1 = ln1.GetEndPoint(0).DistanceTo(ln2.GetEndPoint(1));
        double d2 = ln1.GetEndPoint(1).DistanceTo(ln2.GetEndPoint(0));
        double d3 = ln1.GetEndPoint(1).DistanceTo(ln2.GetEndPoint(1));

        Line res = null;
        // Math.Max returns one of its inputs, so max equals one of d0..d3 exactly and one branch
        // fires. On ties the earliest pairing in the chain wins.
        double max = Math.Max(d0, Math.Max(d1, Math.Max(d2, d3)));
        if (max == d0) res = Line.CreateBound(ln1.GetEndPoint(0), ln2.GetEndPoint(0));
        else if (max == d1) res = Line.CreateBound(ln1.GetEndPoint(0), ln2.GetEndPoint(1));
        else if (max == d2) res = Line.CreateBound(ln1.GetEndPoint(1), ln2.GetEndPoint(0));
        else if (max == d3) res = Line.CreateBound(ln1.GetEndPoint(1), ln2.GetEndPoint(1));
        return res;
    }
    /// <summary>
    /// Merges two arcs that lie on one circle into one arc spanning both. Each arc is rebuilt from
    /// its counter-clockwise start angle (GetStartAngle) and its sweep. Endpoint-on-arc tests then
    /// decide which arc supplies the union's start and end, and the angles are kept within one
    /// turn.
    /// </summary>
    public static Arc UnionArc(Arc ar1, Arc ar2)
    {
        
        // GetStartAngle returns a boxed double in radians, so it is converted back here.
        double startAngle1 = Conversions.ToDouble(GetStartAngle(ar1));
        double startAngle2 = Conversions.ToDouble(GetStartAngle(ar2));
        // Sweep in radians is arc length over radius. Example: radius 2 and length π give a sweep
        // of π/2, so the end angle is start + π/2.
        double endAngle1 = startAngle1 + ar1.Length / ar1.Radius;
        double endAngle2 = startAngle2 + ar2.Length / ar2.Radius;
        
        // With this Arc.Create overload these are the X axis and Y axis of the arc's plane. Both
        // rebuilt arcs therefore lie parallel to XY and measure angles counter-clockwise from +X,
        // which matches the angles GetStartAngle computes from Atan2.
        XYZ direction=new XYZ(1,0,0);
        XYZ normal=new XYZ(0,1,0);
        Arc arc1 = Arc.Create(ar1.Center, ar1.Radius, startAngle1, endAngle1, direction, normal);
        Arc arc2 = Arc.Create(ar2.Center, ar2.Radius, startAngle2, endAngle2, direction, normal);
        XYZ xstart1 = arc1.GetEndPoint(0);
        Line l1 = Line.CreateUnbound(xstart1, new(0, 0, 1));
        // Tolerance for deciding whether an endpoint lies on the other arc.
        double eps = 0.00328084;
        double newStart;
        // If arc1's start lies farther than eps from arc2, arc2 does not cover it, so the union
        // starts at arc1's start. Otherwise arc2 reaches back past it and its start is used.
        // Example: arc1 0..π/2, arc2 π/4..π; arc1's start is off arc2, so newStart = 0.
        if (arc2.Distance(xstart1) > eps) newStart = startAngle1; else newStart = startAngle2;
        XYZ xend1 = arc2.GetEndPoint(1);
        Line l2 = Line.CreateUnbound(xend1, new(0, 0, 1));
        double newEnd;
        // arc2's end is tested against arc1 the same way. Off arc1 means arc2 reaches farther, so
        // newEnd = endAngle2 (π in the example above). On arc1 means arc1 already contains it, and
        // endAngle1 is kept.
        if (arc1.Distance(xend1) > eps) newEnd = endAngle2; else newEnd = endAngle1;
        while (mFunction.RadToGrad(newEnd) - mFunction.RadToGrad(newStart) > 360) newStart += 2 * Math.PI;
        // A positive start with a negative end would give a reversed span, so the end is moved
        // forward one turn.
        if (mFunction.RadToGrad(newStart) > 0 & mFunction.RadToGrad(newEnd) < 0) newEnd += 2 * Math.PI;
        // ar2 contributes only its angles, so the result lies on ar1's circle with ar1's centre
        // and radius.
        Arc newArc = Arc.Create(ar1.Center, ar1.Radius, newStart, newEnd, direction, normal);
        return newArc;
    }
    /// <summary>
    /// Finds which endpoint is the counter-clockwise start of the arc and returns its Atan2 angle
    /// in radians, boxed. It combines the quadrants of both endpoints about the centre, the sweep
    /// in degrees and, for ambiguous pairs, the quadrant of a point between them. All sixteen
    /// quadrant pairs have a case.
    /// </summary>
    public static object GetStartAngle(Arc ar)
    {
        double startAngle = default;
        XYZ p0 = ar.GetEndPoint(0);
        XYZ p1 = ar.GetEndPoint(1);
        double dx = p0.X - ar.Center.X;
        double dy = p0.Y - ar.Center.Y;
        // Atan2 gives angles in degrees within -180..180, so the 'smaller' angle below follows
        // that range and not 0..360.
        double angle0 = Math.Atan2(dy, dx) * 180 / Math.PI;
        double angle1 = Math.Atan2(p1.Y - ar.Center.Y, p1.X - ar.Center.X) * 180 / Math.PI;
        // Get025 puts points on the axes into quadrant 1, 2 or 3 in the order of its comparisons,
        // so an endpoint exactly on an axis is classed that way here.
        int ch0 = Get025(ar.Center, p0);
        int ch1 = Get025(ar.Center, p1);
        // Sweep in degrees, rounded to 8 places so that an exact half circle compares equal to 180
        // despite floating-point noise from Length / Radius.
        double deltaAlfa = ar.Length / ar.Radius * 180 / Math.PI;
        deltaAlfa = Math.Round(deltaAlfa, 8);

        // Key combining both quadrants. Example: p0 in quadrant 1 and p1 in quadrant 2 give 12.
        switch (10 * ch0 + ch1)
        {
            case 11: case 22: case 33: case 44:
                // Same quadrant: a sweep under 180 runs directly between the endpoints, so the
                // smaller angle starts. A larger sweep wraps round, so the larger angle starts.
                // Example: endpoints at 10° and 60° with sweep 50 give a start of 10°; with sweep
                // 310 the start is 60°, because 60+310 = 370 ≡ 10.
                if (deltaAlfa < 180) 
                    if (angle0 < angle1) startAngle = angle0 * Math.PI / 180; else startAngle = angle1 * Math.PI / 180;
                else
                    if (angle0 > angle1) startAngle = angle0 * Math.PI / 180; else startAngle = angle1 * Math.PI / 180;
                break;
            case 12:
                // For an exact half circle both directions join the two quadrants, so the quadrant
                // of the second tessellated point decides. Otherwise a sweep under 180 runs
                // counter-clockwise from quadrant 1 into 2, so p0 starts.
                if(deltaAlfa == 180)
                {
                    int midCh = Get025(ar.Center, ar.Tessellate()[1]);
                    if (midCh == 1) startAngle = angle0 * Math.PI / 180; else startAngle = angle1 * Math.PI / 180;
                }
                else
                    if(deltaAlfa < 180) startAngle = angle0 * Math.PI / 180; else startAngle = angle1 * Math.PI / 180;
                break;
            case 13:
                // Opposite quadrants: GetMiddleCh gives the quadrant the arc crosses. Passing
                // through quadrant 2 means the arc runs counter-clockwise from 1 to 3, so p0
                // starts; otherwise it runs from 3 through 4 to 1 and p1 starts.
                if(GetMiddleCh( ar, ch0,  ch1)==2) startAngle = angle0 * Math.PI / 180; else startAngle = angle1 * Math.PI / 180;
                break;
            case 14:
                // From quadrant 1 to 4, a sweep under 180 runs counter-clockwise from 4 into 1, so
                // p1 starts. A larger sweep goes the long way through 2 and 3 starting at p0.
                if (deltaAlfa == 180)
                {
                    int midCh = Get025(ar.Center, ar.Tessellate()[1]);
                    if (midCh == 2) startAngle = angle0 * Math.PI / 180; else startAngle = angle1 * Math.PI / 180;
                }
                else
                    if(deltaAlfa < 180) startAngle = angle1 * Math.PI / 180; else startAngle = angle0 * Math.PI / 180;
                break;
            case 21:
                // Mirror of case 12: a short arc from quadrant 2 to 1 starts at p1, which lies in
                // quadrant 1.
                if (deltaAlfa == 180)
                {
                    int midCh = Get025(ar.Center, ar.Tessellate()[1]);
                    if (midCh == 2) startAngle = angle1 * Math.PI / 180; else startAngle = angle0 * Math.PI / 180;
                }
                else
                    if(deltaAlfa < 180) startAngle = angle1 * Math.PI / 180; else startAngle = angle0 * Math.PI / 180;
                break;
            case 23:
                if (deltaAlfa == 180)
                {
                    int midCh = Get025(ar.Center, ar.Tessellate()[1]);
                    if (midCh == 2) startAngle = angle0 * Math.PI / 180; else startAngle = angle1 * Math.PI / 180;
                }
                else
                    if(deltaAlfa < 180) startAngle = angle0 * Math.PI / 180; else startAngle = angle1 * Math.PI / 180;
                break;
            case 24:
                // Opposite quadrants 2 and 4: crossing quadrant 3 means counter-clockwise travel
                // from p0 through 3 to 4.
                if(GetMiddleCh( ar, ch0,  ch1)==3) startAngle = angle0 * Math.PI / 180; else startAngle = angle1 * Math.PI / 180;
                break;
            case 31:
                if(GetMiddleCh( ar, ch0,  ch1)==2) startAngle = angle1 * Math.PI / 180; else startAngle = angle0 * Math.PI / 180;
                break;
            case 32:
                if (deltaAlfa == 180)
                {
                    int midCh = Get025(ar.Center, ar.Tessellate()[1]);
                    if (midCh == 3) startAngle = angle1 * Math.PI / 180; else startAngle = angle0 * Math.PI / 180;
                }
                else
                    if(deltaAlfa < 180) startAngle = angle1 * Math.PI / 180; else startAngle = angle0 * Math.PI / 180;
                break;
            case 34:
                if (deltaAlfa == 180)
                {
                    int midCh = Get025(ar.Center, ar.Tessellate()[1]);
                    if (midCh == 3) startAngle = angle0 * Math.PI / 180; else startAngle = angle1 * Math.PI / 180;
                }
                else
                    if(deltaAlfa < 180) startAngle = angle0 * Math.PI / 180; else startAngle = angle1 * Math.PI / 180;
                break;
            case 41:
                if (deltaAlfa == 180)
                {
                    int midCh = Get025(ar.Center, ar.Tessellate()[1]);
                    if (midCh == 3) startAngle = angle1 * Math.PI / 180; else startAngle = angle0 * Math.PI / 180;
                }
                else
                    if(deltaAlfa < 180) startAngle = angle0 * Math.PI / 180; else startAngle = angle1 * Math.PI / 180;
                    
                
                break;
            case 42:
                // Mirror of case 24 with the endpoints swapped, so crossing quadrant 3 makes p1
                // the start.
                if(GetMiddleCh( ar, ch0,  ch1)==3) startAngle = angle1 * Math.PI / 180; else startAngle = angle0 * Math.PI / 180;
                
                break;
            case 43:
                if (deltaAlfa == 180)
                {
                    int midCh = Get025(ar.Center, ar.Tessellate()[1]);
                    if (midCh == 4) startAngle = angle1 * Math.PI / 180; else startAngle = angle0 * Math.PI / 180;
                }
                else
                    if(deltaAlfa < 180) startAngle = angle1 * Math.PI / 180; else startAngle = angle0 * Math.PI / 180;
                break;
            default:
                break;
        }
        return startAngle;
    }
    public static double GetMinZFromCurvs(Curve crv)
    {
        double d = crv.Tessellate()[0].Z;
        var loopTo = crv.Tessellate().Count - 1;
        for (int i = 1; i <= loopTo; i++)
            if (d < crv.Tessellate()[i].Z) d = crv.Tessellate()[i].Z;
        return d;
    }
    /// <summary>
    /// Adds one full turn, 2π radians, to an angle.
    /// </summary>
    public static double Plus360(double angle)
    {
        return angle + 2 * Math.PI;
    }
    /// <summary>
    /// Plan quadrant (1 to 4, counter-clockwise from +X) of p about pCenter; Z is ignored. The
    /// tests overlap on the axes, and the first match wins: +X and +Y axis points give 1, -X gives
    /// 2, -Y gives 3, and the centre itself gives 1. An axis point never gets 4.
    /// </summary>
    public static int Get025(XYZ pCenter, XYZ p)
    {
        int vget0251 = default;
        if (p.X >= pCenter.X & p.Y >= pCenter.Y) vget0251 = 1;
        else if (p.X <= pCenter.X & p.Y >= pCenter.Y) vget0251 = 2;else if (p.X <= pCenter.X & p.Y <= pCenter.Y) vget0251 = 3;
        else if (p.X >= pCenter.X & p.Y <= pCenter.Y) vget0251 = 4;

        return vget0251;
    }
    /// <summary>
    /// Walks the tessellated points from the second one onward and returns the quadrant of the
    /// first point whose quadrant differs from both endpoint quadrants. Used for arcs whose ends
    /// are in opposite quadrants, where that quadrant shows the direction of travel. Returns 0 if
    /// every point shares an endpoint's quadrant.
    /// </summary>
    public static int GetMiddleCh(Arc ar, int ch0, int ch1)
    {
        int GetMiddleChRet = default;
        List<XYZ> pts = (List<XYZ>)ar.Tessellate();
        int ch;
        var loopTo = pts.Count - 1;
        for (int i = 1; i <= loopTo; i++)
        {
            ch = Get025(ar.Center, pts[i]);
            if (ch != ch0 & ch != ch1)
            {
                GetMiddleChRet = ch;
                break;
            }
        }
        return GetMiddleChRet;
    }

    /// <summary>
    /// Gets the plan outline of a face wall. It takes the first Solid of the wall's geometry for
    /// the active view, keeps the part above a horizontal plane through the view's origin, and
    /// finds the first face whose normal is up or down. It returns every edge curve of that face
    /// across all its edge loops.
    /// </summary>
    public static List<Curve> GetFaceWallTrack(Document doc, FaceWall fw)
    {
        Options op = new();
        op.View = doc.ActiveView;
        Solid s = null; // solid завернутой в кольцо стены


        // получаем solid завернутой в кольцо стены
        var faceWall = fw.get_Geometry(op);
        foreach (var geometryObject in faceWall)
        {
            if (geometryObject.GetType() == typeof(Solid))
            {
                s = (Solid)geometryObject;
                int iCount = s.Edges.Size - 1;
                for (int i = 0; i <= iCount; i++)
                {
                    Curve c = ((Edge)s.Edges.Cast<object>().ElementAtOrDefault(i)).AsCurve();
                }

                break;
            }
        }
        // Обрезаем Solid по Xy активного вида
        Plane plHorizontal = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, doc.ActiveView.Origin);
        // CutWithHalfSpace keeps the portion of the solid on the side the plane normal points to,
        // here the part above the view origin's elevation, so the cut face becomes a horizontal
        // face of the result.
        Solid cutSolid = BooleanOperationsUtils.CutWithHalfSpace(s, plHorizontal);
        // Получаем горизонтальную грань Solid завернутой в кольцо стены
        Face hFace = null;
        foreach (var item in cutSolid.Faces)
        {
            object itemObject = RuntimeHelpers.GetObjectValue(item);
            if (Information.IsNothing(RuntimeHelpers.GetObjectValue(itemObject))) continue;
            // The normal is sampled only at UV (0,0) and reached through late binding on the face
            // object. A face counts as horizontal when that normal is almost +Z or -Z.
            XYZ normal = (XYZ)NewLateBinding.LateGet(itemObject, null, "ComputeNormal", new object[] { new UV() }, null, null, null);
            if (normal.IsAlmostEqualTo(XYZ.BasisZ) | normal.IsAlmostEqualTo(-XYZ.BasisZ))
            {
                hFace = (Face)itemObject;
                break;
            }
        }
        // Если ничего не найдено вернем null
        if (Information.IsNothing(hFace))
            return null;
        // Получаем кривые грани Solid
        List<Curve> result = new();
        foreach (var edgeLoop in hFace.EdgeLoops)
        {
            EdgeArray edgeArray = (EdgeArray)edgeLoop;
            foreach (Edge edge in edgeArray)
                result.Add(edge.AsCurve());
        }
        // Fewer than two edge curves cannot describe a track, so null is returned as in the
        // no-face case.
        if (result.Count < 2)
            return null;

        return result;
    }

    /// <summary>
    /// Simplifies each curve loop in place. It walks adjacent pairs from the end of the loop
    /// backwards; where the pair touch at 3 decimal places, two same-direction lines become one
    /// line, and two arcs with equal radius and centre become one arc. Walking backwards keeps the
    /// lower indices valid after each replacement shrinks the loop by one curve.
    /// </summary>
    public static void Normalize4(ref List<CurveLoop> crvls)
        {
            int prec = 3;
            int iCount = crvls.Count - 1;
            for (int n = 0; n <= iCount; n++)
            {
                int jCount = crvls[n].ToList().Count - 1;
                // i counts down to 1 so that i-1 always exists. After a merge at i, the next pass
                // checks the merged curve at i-1 against the curve before it.
                for (int i = jCount; i >= 1; i += -1)
                {
                    XYZ pStart = crvls[n].ToList()[i].GetEndPoint(0);
                    XYZ pEnd = crvls[n].ToList()[i - 1].GetEndPoint(1);
                    // The else below binds to the line-type test, so the arc branch is reached
                    // only when the joint matches and the pair are not both lines.
                    if (mFunction.XYZCompare(pStart, pEnd, prec))
                        if (crvls[n].ToList()[i].GetType() == typeof(Line) & crvls[n].ToList()[i - 1].GetType() == typeof(Line))
                            {
                                        Line l = (Line)crvls[n].ToList()[i];
                                        Line l1 = (Line)crvls[n].ToList()[i - 1];
                                        // Unit directions equal at 3 places means the lines
                                        // continue straight. Example: (0,0)-(1,0) then (1,0)-(3,0)
                                        // become (0,0)-(3,0).
                                        if (mFunction.XYZCompare(l.Direction.Normalize(), l1.Direction.Normalize(), prec))
                                        {
                                            XYZ p0 = crvls[n].ToList()[i - 1].GetEndPoint(0);
                                            XYZ p1 = crvls[n].ToList()[i].GetEndPoint(1);
                                            Line l2 = Line.CreateBound(p0, p1);
                                            crvls[n] = CreateNewJoinCurveLoop(n, i, l2, ref crvls);
                                        }
                            }
                        else
                            if (crvls[n].ToList()[i].GetType() == typeof(Arc) & crvls[n].ToList()[i - 1].GetType() == typeof(Arc))
                            {
                                Arc a = (Arc)crvls[n].ToList()[i];
                                Arc a1 = (Arc)crvls[n].ToList()[i - 1];
                                // Two arcs whose ends match crosswise trace the same span in
                                // opposite directions, so the pair is skipped rather than merged.
                                if (mFunction.XYZCompare(a.GetEndPoint(0), a1.GetEndPoint(1), 5) & mFunction.XYZCompare(a.GetEndPoint(1), a1.GetEndPoint(0), 5))
                                {
                                    continue;
                                }
                                // Equal radius (3 places) and equal centre make the arcs part of
                                // one circle.
                                if (Math.Round(a.Radius, prec) == Math.Round(a1.Radius, prec) & mFunction.XYZCompare(a.Center, a1.Center, prec))
                                {
                                    
                                    XYZ p0 = a1.GetEndPoint(0);
                                    XYZ p1 = a.GetEndPoint(1);
                                    XYZ p2 = a1.GetEndPoint(1);
                                    
                                    // Three-point arc from the first arc's start to the second
                                    // arc's end, passing through their shared joint so it follows
                                    // the same side of the circle. Example: quarter arcs 0..90°
                                    // and 90..180° become one half arc through the 90° point.
                                    Arc el = Arc.Create(p0, p1, p2);
                                    crvls[n] = CreateNewJoinCurveLoop(n, i, el, ref crvls);
                                }
                            }
                }
            }
        }
    /// <summary>
    /// Builds a copy of loop i with curves j-1 and j replaced by newLine: it copies curves 0..j-2,
    /// then newLine, then j+1 to the end. Example: j=3 in a 5-curve loop keeps 0 and 1, adds
    /// newLine, then 4, giving 4 curves. CurveLoop.Append expects each curve to start where the
    /// previous ends, so newLine must run from curve j-1's start to curve j's end.
    /// </summary>
    public static CurveLoop CreateNewJoinCurveLoop(int i, int j, Curve newLine, ref List<CurveLoop> crvls)
    {
        CurveLoop transf;
        transf = new CurveLoop();
        var loopTo = j - 2;
        int k;
        for (k = 0; k <= loopTo; k++)
            transf.Append(crvls[i].ToList()[k]);
        transf.Append(newLine);
        var loopTo1 = crvls[i].ToList().Count - 1;
        for (k = j + 1; k <= loopTo1; k++)
            transf.Append(crvls[i].ToList()[k]);

        return transf;
    }
    /// <summary>
    /// Builds the same replacement loop as CreateNewJoinCurveLoop, line for line.
    /// </summary>
    public static CurveLoop CreateNewJoinCurveLoopNOTUSE(int i, int j, Curve newLine, ref List<CurveLoop> crvls)
    {
        CurveLoop transf;
        transf = new CurveLoop();
        var loopTo = j - 2;
        int k;
        for (k = 0; k <= loopTo; k++)
            transf.Append(crvls[i].ToList()[k]);
        transf.Append(newLine);
        var loopTo1 = crvls[i].ToList().Count - 1;
        for (k = j + 1; k <= loopTo1; k++)
            transf.Append(crvls[i].ToList()[k]);

        return transf;
    }
    /// <summary>
    /// Decides whether a loop describes a curved wall. With a wall given, the answer comes from an
    /// iCurve built on that wall. Otherwise a loop of only lines is not cyclic. For the rest,
    /// flattened sample points are deduplicated, and the loop counts as cyclic when its first three
    /// sorted points are not collinear.
    /// </summary>
    public static bool IsCurveLoopCyclic(CurveLoop cloop, Wall w = null)
    {
        if (!Information.IsNothing(w)) return new iCurve(w).C.IsCyclic;
        bool allCurveIsLineType = true;
        int iCount = cloop.Count() - 1;
        for (int i = 0; i <= iCount; i++)
            if (!NiC(cloop.ToList()[i]).isLine())
            {
                allCurveIsLineType = false;
                break;
            }

        if (allCurveIsLineType) return false;

        List<XYZ> lstp = new();
        foreach (Curve c in cloop)
        {
            XYZ pn;
            // Every curve contributes its flattened start. Curves with more than two tessellated
            // points, such as arcs, also contribute their second tessellated point, which lies off
            // the chord and gives a bend for the collinearity test.
            XYZ pkn = mFunction.Z0(c.GetEndPoint(0));
            if (c.Tessellate().Count > 2)
            {
                lstp.Add(pkn);
                pn = mFunction.Z0(c.Tessellate()[1]);
            }
            else
                pn = pkn;
            lstp.Add(pn);
        }
        // eliminating duplicate
        lstp = lstp.OrderBy((XYZ f) => f.X).ThenBy((XYZ f) => f.Y).ToList();
        int jCount = lstp.Count() - 1;
        for (int j = jCount; j >= 1; j += -1)
            if (mFunction.XYCompare(lstp[j], lstp[j - 1], 3, false, 0.01))
                lstp.RemoveAt(j);
        // Three distinct points are needed to tell a bend from a straight run.
        if (lstp.Count() < 3) return false;
        XYZ v0 = (lstp[0] - lstp[1]).Normalize();
        XYZ v1 = (lstp[1] - lstp[2]).Normalize();
        // Parallel or antiparallel directions from point 0 to 1 and 1 to 2 mean the points are
        // collinear. Example: (0,0), (1,0), (2,0) give equal directions, so the result is false.
        if (mFunction.XYCompare(v0, v1, 10, false, 0.01) | mFunction.XYCompare(v0, -v1, 10, false, 0.01))
            return false;// means IsCyclic is false
        return true;
    }

    /// <summary>
    /// For a wall on an ellipse, offsets the wall's iCurve by half its width to each side and
    /// returns the offset nearer the first point of the loop. Both offsets pass through
    /// mFunction.CurveUp at level 0 before measuring, but the curve returned is the offset itself,
    /// not that copy.
    /// </summary>
    public static Curve GetHorizontalCurveEllipse(CurveLoop cloop, Wall w)
    {
        iCurve curve = new iCurve(w);
        Curve curveOffsetPos = curve.CreateOffset(w.Width / 2, new(0, 0, 1));
        Curve curveOffsetNeg = curve.CreateOffset(-w.Width / 2, new(0, 0, 1));

        double dPos = mFunction.CurveUp(curveOffsetPos, 0d, "GetHorizontalCurveEllipse").Distance(cloop.ToList()[0].GetEndPoint(0));
        double dNeg = mFunction.CurveUp(curveOffsetNeg, 0d, "GetHorizontalCurveEllipse").Distance(cloop.ToList()[0].GetEndPoint(0));
        if (dPos < dNeg) return curveOffsetPos; else return curveOffsetNeg;
    }
    /// <summary>
    /// Collects the lowest and highest endpoint Z over the WLC of every wall in Stacks, then starts
    /// a new loop with crv placed at the lowest level. Max and Min throw on an empty Stacks list.
    /// </summary>
    public static CurveLoop CreateCurveLoopByLocationAndListOfWall(Curve crv, List<clWall> Stacks)
    {
        double maxZ = Stacks.ToList().Select((clWall f) => Math.Max(f.WLC.GetEndPoint(0).Z, f.WLC.GetEndPoint(1).Z)).ToList().Max();
        double minZ = Stacks.ToList().Select((clWall f) => Math.Min(f.WLC.GetEndPoint(0).Z, f.WLC.GetEndPoint(1).Z)).ToList().Min();
        
        CurveLoop newcloop = new CurveLoop();
        Curve crvDown = mFunction.CurveUp(crv, minZ, "CreateCurveLoopByLocationAndListOfWall");
        Curve crvUp = mFunction.CurveUp(crv, maxZ, "CreateCurveLoopByLocationAndListOfWall").CreateReversed();
        newcloop.Append(crvDown);
        return newcloop;
    }

    /// <summary>
    /// Reduces a wall's profile loop to one horizontal curve. An elliptic wall uses the offset
    /// chosen by GetHorizontalCurveEllipse. A non-cyclic loop becomes the line between its two
    /// farthest flattened start points. A cyclic loop is rebuilt as an arc by GetBottomCurveArc.
    /// </summary>
    public static Curve GetHorizontalCurve(CurveLoop cloop, Wall w = null)
    {
        if (!Information.IsNothing(w))
        {
            iCurve curve = new iCurve(w);
            if (curve.isEllipse()) return GetHorizontalCurveEllipse(cloop, w);
        }

        if (!IsCurveLoopCyclic(cloop))
        {
            List<XYZ> lstP = new();
            foreach (Curve c in cloop)
                if (!mFunction.XYCompare(c.GetEndPoint(0), c.GetEndPoint(1),10, false, 0.01)) lstP.Add(mFunction.Z0(c.GetEndPoint(0)));
            XYZ p0 = lstP[0];
            XYZ p1 = lstP[1];
            int iCount = lstP.Count() - 1;
            // All pairs are compared and a pair replaces p0, p1 only when strictly farther apart,
            // so the first farthest pair found is kept. Example: flattened points (0,0), (5,0),
            // (5,0), (0,0) give the line (0,0)-(5,0). At least two points are needed for lstP[1].
            for (int i = 0; i <= iCount; i++)
            {
                int jCount = lstP.Count() - 1;
                for (int j = 0; j <= jCount; j++)
                    if (lstP[i].DistanceTo(lstP[j]) > p0.DistanceTo(p1)) 
                    {
                        p0 = lstP[i];
                        p1 = lstP[j];
                    }
            }
            return Line.CreateBound(p0, p1);
        }
        else
        {
            return GetBottomCurveArc(cloop.ToList());
        }
    }




    /// <summary>
    /// Returns crv, reversed when IsReversed finds that the reversed form points closer to Etalon's
    /// direction.
    /// </summary>
    public static Curve SetCorrectLine(Curve Etalon, Curve crv)
    {
        if (IsReversed(Etalon, crv)) crv = crv.CreateReversed();
        return crv;
    }
    /// <summary>
    /// True when both curves' chord directions are parallel or antiparallel at 5 decimal places, so
    /// two parallel but offset lines also count. A cyclic first curve gives false at once. All
    /// members are reached through late binding on object arguments.
    /// </summary>
    public static bool IsColinear(object crv1, object crv2)
    {
        if (Conversions.ToBoolean(Operators.NotObject(NewLateBinding.LateGet(crv1, null, "IsCyclic", new object[0], null, null, null))))
        {
            XYZ vec1 = (XYZ)NewLateBinding.LateGet(Operators.SubtractObject(NewLateBinding.LateGet(crv1, null, "GetEndPoint", new object[] { 0 }, null, null, null), NewLateBinding.LateGet(crv1, null, "GetEndPoint", new object[] { 1 }, null, null, null)), null, "Normalize", new object[0], null, null, null);
            XYZ vec2 = (XYZ)NewLateBinding.LateGet(Operators.SubtractObject(NewLateBinding.LateGet(crv2, null, "GetEndPoint", new object[] { 0 }, null, null, null), NewLateBinding.LateGet(crv2, null, "GetEndPoint", new object[] { 1 }, null, null, null)), null, "Normalize", new object[0], null, null, null);
            if (mFunction.XYCompare(vec1, vec2, 5, false, 0.01) | mFunction.XYCompare(vec1, -vec2, 5, false, 0.01)) return true;
        }
        return false;
    }
    /// <summary>
    /// True as soon as any curve in the loop is cyclic; an empty loop gives false.
    /// </summary>
    public static bool IsCyclic(CurveLoop cloop)
    {
        int iCount = cloop.Count() - 1;
        for (int i = 0; i <= iCount; i++)
            if (cloop.ElementAtOrDefault(i).IsCyclic)
                return true;
        return false;
    }

    /// <summary>
    /// Tells on which side of WLC the curve CrvZ0 lies. Both are flattened, with ellipses first
    /// replaced by three-point arcs. A point is pushed from WLC's middle towards CrvZ0's middle by
    /// three radii (or by WLC's length for lines). An arc through CrvZ0's ends, or WLC's when the
    /// flag is set, and that point is built, and the result is true unless mFunction.IsClockWise
    /// reports that arc as clockwise.
    /// </summary>
    public static bool IsRighhtXDirection(Document doc, Curve WLC, Curve CrvZ0, bool isGetWLCEndToCreatArc = false)
    {
        // Убираем возможности Эллипса из геометрии
        if (!NiC(WLC).isEllipse())
        {
            WLC = mFunction.CurveUp(WLC, 0d, "IsRighhtXDirection");
            CrvZ0 = mFunction.CurveUp(CrvZ0, 0d, "IsRighhtXDirection");
        }
        else
        {
            WLC = mFunction.CurveUp(Arc.Create(WLC.GetEndPoint(0), WLC.GetEndPoint(1), WLC.Tessellate()[1]), 0d, "IsRighhtXDirection");
            CrvZ0 = mFunction.CurveUp(Arc.Create(CrvZ0.GetEndPoint(0), CrvZ0.GetEndPoint(1), CrvZ0.Tessellate()[1]), 0d, "IsRighhtXDirection");
        }
        XYZ pc;
        XYZ pc0;
        double radius;
        // Получаем центр WLC
        if (WLC.IsCyclic)
        {
            Arc ars = (Arc)WLC;
            radius = ars.Radius;
            // For arcs the middle is evaluated at normalized parameter 0.5; lines use the chord
            // midpoint.
            pc = WLC.Evaluate(0.5, true);
            pc0 = CrvZ0.Evaluate(0.5, true);
        }
        else
        {
            pc = (WLC.GetEndPoint(0) + WLC.GetEndPoint(1)) / 2;
            pc0 = (CrvZ0.GetEndPoint(0) + CrvZ0.GetEndPoint(1)) / 2;
            radius = WLC.Length;
        }
        XYZ dir = (pc0 - pc).Normalize();
        Line lnCrvZ0 = Line.CreateBound(pc0, pc0 + new XYZ(100,0,0));
        // The factor 3 moves p3 well beyond the curves, so the three-point arc bulges clearly
        // towards CrvZ0's side. Arc.Create throws if p3 falls on the line through the two ends.
        XYZ vecAc = dir.Multiply(3 * radius);
        XYZ p3 = pc + vecAc;
        Arc newArc = Arc.Create(CrvZ0.GetEndPoint(0), CrvZ0.GetEndPoint(1), p3);
        if (isGetWLCEndToCreatArc) newArc = Arc.Create(WLC.GetEndPoint(0), WLC.GetEndPoint(1), p3);
        if (mFunction.IsClockWise(newArc))
            return false;
        return true;
    }
    /// <summary>
    /// Runs the horizontal-curve pipeline on loops the caller already has. For a straight wall,
    /// arcs and splines in loop 0 become chords first; Normalize4 then merges pieces, and only loop
    /// 0 reaches GetHorizontalCurve. cloop is rewritten in place.
    /// </summary>
    public static Curve CurveLoopToHorizontalCurve(Wall w, List<CurveLoop> cloop)
    {
        LocationCurve lc = (LocationCurve)w.Location;
        Curve wc = lc.Curve;

        if (!wc.IsCyclic) ArcOrSplineToLine(ref cloop);
        Normalize4(ref cloop);
        Curve crvReturn = GetHorizontalCurve(cloop[0], w);
        return crvReturn;
    }

    /// <summary>
    /// Replaces every cyclic curve and HermiteSpline of loop 0 with the straight line between its
    /// ends, and keeps other curves. Example: an arc from (0,0) to (2,0) through (1,1) becomes the
    /// line (0,0)-(2,0). The result is the rewritten cloop[0]; the returned object stays null.
    /// </summary>
    public static object ArcOrSplineToLine(ref List<CurveLoop> cloop)
    {
        object ArcOrSplineToLineRet = default;
        CurveLoop clNew = new CurveLoop();
        foreach (Curve crv in cloop[0])
        {
            Curve c = crv;
            if (c.IsCyclic | c.GetType() == typeof(HermiteSpline))
            {
                Line ln = Line.CreateBound(c.GetEndPoint(0), c.GetEndPoint(1));
                c = ln;
            }
            clNew.Append(c);
        }
        cloop[0] = clNew;
        return ArcOrSplineToLineRet;
    }



    /// <summary>
    /// Returns the wall's location curve. The cast throws if the wall's Location is not a
    /// LocationCurve.
    /// </summary>
    public static Curve WallToWLC(Wall w)
    {
        LocationCurve lc = (LocationCurve)w.Location;
        Curve wc = lc.Curve;
        return wc;
    }
    /// <summary>
    /// Same pipeline as CurveLoopToHorizontalCurve, starting from a picked reference: its loops
    /// come from mFunction.GetCrvls, and the wall is the element the reference points to.
    /// </summary>
    public static Curve ReferenceToHorizontalCurve(Document doc, Reference @ref)
    {
        List<CurveLoop> cloop = mFunction.GetCrvls(doc, @ref);
        Wall w = (Wall)doc.GetElement(@ref.ElementId);
        LocationCurve lc = (LocationCurve)w.Location;
        Curve wc = lc.Curve;

        if (!wc.IsCyclic) ArcOrSplineToLine(ref cloop);
        Normalize4(ref cloop);
        Curve crvReturn = GetHorizontalCurve(cloop[0], w);
        return crvReturn;
    }
    /// <summary>
    /// False when crv1's end meets crv2's start, or crv1's start meets crv2's end, in plan at the
    /// precision from maxLength rounded to 2; true when neither pair touches.
    /// </summary>
    public static bool IsTorchTouch(Curve crv1, Curve crv2)
    {
        double maxLength = 2d;
        if (mFunction.XYCompare(crv1.GetEndPoint(1), crv2.GetEndPoint(0),(int)Math.Round(maxLength), true, 0.01)) return false;
        if (mFunction.XYCompare(crv1.GetEndPoint(0), crv2.GetEndPoint(1),(int)Math.Round(maxLength), true, 0.01)) return false;
        return true;
    }
    /// <summary>
    /// Rebuilds a curved wall's bottom as one arc. Each non-vertical curve is projected to level
    /// minz as a three-point arc through its ends and its second tessellated point, and the arcs
    /// are merged one by one with UnionArc. A curve that fails to form an arc, or fails to merge,
    /// is skipped and the arc built so far is kept.
    /// </summary>
    public static Curve GetBottomCurveArc(List<Curve> crvs)
    {
        double minz = crvs[0].GetEndPoint(0).Z;
        int n = 0;
        int iCount = crvs.Count() - 1;
        for (int i = 0; i <= iCount; i++)
            if (GetMinZFromCurvs(crvs[i]) < minz) minz = GetMinZFromCurvs(crvs[i]);
        List<Curve> lstCurve = new();
        int jCount1 = crvs.Count() - 1;
        for (int j = 0; j <= jCount1; j++)
        {
            if (NiC(crvs[j]).IsVertical(5))
            {
                continue;
            }
            XYZ p1 = new(crvs[j].GetEndPoint(0).X, crvs[j].GetEndPoint(0).Y, minz);
            XYZ p2 = new(crvs[j].GetEndPoint(1).X, crvs[j].GetEndPoint(1).Y, minz);
            XYZ p3 = new(crvs[j].Tessellate()[1].X, crvs[j].Tessellate()[1].Y, minz);
            try
            {
                // A second tessellated point that coincides with the end means the curve
                // tessellates to two points, like a line, so no arc can be formed and the curve is
                // skipped.
                if (p3.DistanceTo(p2) < 0.000001)
                {
                    continue;
                }
                Arc ar = Arc.Create(p1, p2, p3);
                lstCurve.Add(ar);
            }
            catch (Exception ex)
            {
                // Visual Basic error bookkeeping. The exception is dropped, so the curve is left
                // out of the union.
                ProjectData.SetProjectError(ex);
                Exception ex0 = ex;
                ex0.ToString();
                ProjectData.ClearProjectError();
            }
        }
        // Throws if no curve produced an arc, because lstCurve is then empty.
        Curve cNew = lstCurve[0];
        var loopTo2 = lstCurve.Count - 1;
        for (int i = 1; i <= loopTo2; i++)
        {
            try
            {
                cNew = UnionArc((Arc)cNew, (Arc)lstCurve[i]);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception ex0 = ex;
                ex0.ToString();
                ProjectData.ClearProjectError();
            }
        }
        return cNew;
    }
    /// <summary>
    /// Compares the angle between the chord directions of crv and crvR with the angle after
    /// reversing crvR. It returns true when reversal brings them closer, which happens when the
    /// chords are more than 90° apart. Example: (0,0)-&gt;(1,0) against (5,0)-&gt;(3,0) gives π
    /// versus 0, so true; perpendicular chords give equal angles and false.
    /// </summary>
    public static bool IsReversed(Curve crv, Curve crvR)
    {
        XYZ cVec = (crv.GetEndPoint(1) - crv.GetEndPoint(0)).Normalize();
        XYZ crvRVec = (crvR.GetEndPoint(1) - crvR.GetEndPoint(0)).Normalize();
        double angleV0V1 = cVec.AngleTo(crvRVec);
        crvR = (Curve)crvR.CreateReversed();
        XYZ crvRVecR = (crvR.GetEndPoint(1) - crvR.GetEndPoint(0)).Normalize();
        double angleV0V1R = cVec.AngleTo(crvRVecR);
        if (angleV0V1R < angleV0V1) return true;
        return false;
    }


    /// <summary>
    /// Starts from the X and Y extents of the view's section box and widens them to the bounding
    /// box of every element the view collector returns. Z stays at the section box's limits.
    /// Elements without a bounding box in this view are ignored.
    /// </summary>
    public static BoundingBoxXYZ getBoundingBoxFromView3d(Document doc, View3D v3d)
    {
        FilteredElementCollector collElement = new(doc, v3d.Id);
        double maxx = v3d.GetSectionBox().Max.X;
        double maxy = v3d.GetSectionBox().Max.Y;
        double minx = v3d.GetSectionBox().Min.X;
        double miny = v3d.GetSectionBox().Min.Y;
        foreach (Autodesk.Revit.DB.Element e in collElement.ToList())
        {
            BoundingBoxXYZ bb = e.get_BoundingBox(v3d);
            if (!Information.IsNothing(bb))
            {
                if (bb.Max.X > maxx) maxx = bb.Max.X;
                if (bb.Max.Y > maxy) maxy = bb.Max.Y;
                if (bb.Min.X < minx) minx = bb.Min.X;
                if (bb.Min.Y < miny) miny = bb.Min.Y;
            }
        }
        BoundingBoxXYZ bbRet = new BoundingBoxXYZ();
        bbRet.Max = new XYZ(maxx, maxy, v3d.GetSectionBox().Max.Z);
        bbRet.Min = new XYZ(minx, miny, v3d.GetSectionBox().Min.Z);
        return bbRet;
    }

    /// <summary>
    /// Replaces an ellipse with the arc through its start, end and middle points; other curves are
    /// returned unchanged.
    /// </summary>
    public static Curve EllipsToArc(Curve elps)
    {
        iCurve iCrv = new iCurve(elps);
        if (iCrv.isEllipse())
            return Arc.Create(iCrv.StartPoint(), iCrv.EndPoint(), iCrv.MidPoint());
        else
            return elps;
    }

    /// <summary>
    /// Converts a list where each ellipse is followed by the curve continuing it. The pair becomes
    /// one arc from the ellipse's start to the next curve's end, through the joint, and the next
    /// curve is skipped. Example: two half ellipses A, B become a single arc through A's end. An
    /// ellipse in the last position has no successor, and crvs[i + 1] then throws.
    /// </summary>
    public static List<Curve> ConvertEllipseToArc(List<Curve> crvs)
    {
        List<Curve> lstRetCurve = new();
        int iCount = crvs.Count() - 1;
        for (int i = 0; i <= iCount; i++)
        {
            var crv = new iCurve(crvs[i]);
            if (crv.isEllipse())
            {
                var crv1 = new iCurve(crvs[i + 1]);
                Arc ar = Arc.Create(crv.StartPoint(), crv1.EndPoint(), crv.EndPoint());
                lstRetCurve.Add(ar);
                i += 1;
            }
            else
            {
                lstRetCurve.Add(crv.C);
            }
        }
        return lstRetCurve;
    }
    /// <summary>
    /// Reads the first line of a fixed text file and converts it to an integer;
    /// Conversions.ToInteger throws when the line is not numeric.
    /// </summary>
    public static int GetIteratorNumber()
    {
        StreamReader sr = new("D:\\test.txt");
        string s = "";
        s = sr.ReadLine();
        sr.Close();
        return Conversions.ToInteger(s);
    }
    /// <summary>
    /// Wraps a curve in a new iCurve on each call; nothing is cached.
    /// </summary>
    public static iCurve NiC(Curve c)
    {
        return new iCurve(c);
    }
    /// <summary>
    /// Measures how far p lies along iCrvZ0 from its start. An ellipse is cut between its start and
    /// p; other curves become the arc from the first tessellated point to p through the second one.
    /// If building the curve throws, the plan distance from start to p is used instead. Example:
    /// for a line p is collinear with both points, Arc.Create throws, and the straight distance is
    /// returned.
    /// </summary>
    public static double TryArcLength(Document doc, XYZ p, iCurve iCrvZ0, [Optional, DefaultParameterValue(null)] ref iCurve TestCurve)
    {
        double ttarr;
        try
        {
            Curve arc;
            if (iCrvZ0.isEllipse())
            {
                Ellipse el = (Ellipse)iCrvZ0.C;
                arc = CreateEllipseBy2Points(doc, iCrvZ0.StartPoint(), p, iCrvZ0);
            }
            else
                arc = Arc.Create(iCrvZ0.Tessellate()[0], p, iCrvZ0.Tessellate()[1]);
            ttarr = arc.Length;
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            Exception ex0 = ex;
            ttarr = mFunction.Z0(iCrvZ0.Tessellate()[0]).DistanceTo(mFunction.Z0(p));
            ProjectData.ClearProjectError();
        }
        return ttarr;
    }
    /// <summary>
    /// True when both curves tessellate to the same number of points and each pair of points
    /// matches at 2 places. YZ is compared when isXYChange is set, otherwise XZ.
    /// </summary>
    public static bool compareTwoGeometry(Curve crv1, Curve crv2, bool isXYChange)
    {
        if (!(crv1.Tessellate().Count == crv2.Tessellate().Count)) return false;
        int iCount = crv1.Tessellate().Count - 1;
        for (int i = 0; i <= iCount; i++)
            if (isXYChange)
            {
                if (!mFunction.YZCompare(crv1.Tessellate()[i], crv2.Tessellate()[i], 2)) return false;
            }
            else if (!mFunction.XZCompare(crv1.Tessellate()[i], crv2.Tessellate()[i], 2)) return false;
        return true;
    }
    /// <summary>
    /// Cuts a copy of the ellipse between the points where rays from its centre towards flattened
    /// p0 and p1 meet it. The intersection call is chosen by the application's version number, with
    /// 2027 as the switch. When a ray meets nothing, the end parameter of the nearer ellipse end is
    /// used. Convert.ToInt32 throws if VersionNumber is not numeric.
    /// </summary>
    public static Ellipse CreateEllipseBy2Points(Document doc, XYZ p0, XYZ p1, iCurve iCrv)
    {
        double a, b;

        Ellipse el = (Ellipse)iCrv.C;
        int version = Convert.ToInt32(doc.Application.VersionNumber);
        List<double> result = new();
        Line l0 = Line.CreateBound(iCrv.ToEllipse().Center, mFunction.Z0(p0));
        if (version < 2027)
            result = GeomUtils.GetCurvesFirstParametersOld(iCrv.C, l0);
        else
            result = GeomUtils.GetCurvesFirstParametersNew(iCrv.C, l0);

        List<double> result1 = new();
        Line l1 = Line.CreateBound(iCrv.ToEllipse().Center, mFunction.Z0(p1));
        if (version < 2027)
            result1 = GeomUtils.GetCurvesFirstParametersOld(iCrv.C, l1);
        else
            result1 = GeomUtils.GetCurvesFirstParametersNew(iCrv.C, l1);
        // Example: with no hit, if the ray's far point is 3 from the start and 1 from the end, the
        // end parameter (index 1) is taken.
        if (!result.Any())
            if (mFunction.Z0(l0.GetEndPoint(1)).DistanceTo(mFunction.Z0(iCrv.StartPoint())) > mFunction.Z0(l0.GetEndPoint(1)).DistanceTo(mFunction.Z0(iCrv.EndPoint())))
                a = iCrv.ToEllipse().GetEndParameter(1);
            else
                a = iCrv.ToEllipse().GetEndParameter(0);
        else
            a = result[0];

        if (!result1.Any())
            if (mFunction.Z0(l1.GetEndPoint(1)).DistanceTo(mFunction.Z0(iCrv.StartPoint())) > mFunction.Z0(l1.GetEndPoint(1)).DistanceTo(mFunction.Z0(iCrv.EndPoint())))
                b = iCrv.ToEllipse().GetEndParameter(1);
            else
                b = iCrv.ToEllipse().GetEndParameter(0);
        else
            b = result1[0];
        // The new ellipse keeps centre, radii and axes and changes only the parameter range a..b.
        iCurve cur = new(Ellipse.CreateCurve(el.Center, el.RadiusX, el.RadiusY, el.XDirection, el.YDirection, a, b));
        return (Ellipse)cur.C;
    }


    /// <summary>
    /// Swaps p0 and p1 through ref when p0 lies farther along crvz0 than p1 by TryArcLength, so p0
    /// ends up nearer the curve's start. Example: lengths 4 and 1 swap the points; equal lengths
    /// leave them. The returned object stays null.
    /// </summary>
    public static object ChangeEllipseEndPoints(Document doc, ref XYZ p0, ref XYZ p1, Curve crvz0)
    {
        iCurve testCurve = null;
        double len0 = TryArcLength(doc, mFunction.Z0(p0), NiC(crvz0), ref testCurve);
        testCurve = null;
        if (len0 > TryArcLength(doc, mFunction.Z0(p1), NiC(crvz0), ref testCurve))
        {
            XYZ temp = p0;
            p0 = p1;
            p1 = temp;
        }
        object ChangeEllipseEndPointsRet = default;
        return ChangeEllipseEndPointsRet;
    }
    /// <summary>
    /// Gets the ellipse parameter of point p. Points at the ellipse ends return the end parameters
    /// directly. Otherwise the start, the second tessellated point and p are projected onto the
    /// circle of RadiusX about the centre, and an arc from the start to p through the second point
    /// measures the angle. That angle is converted by ArcAngleToEllipseAngle and flipped to 2π
    /// minus it when the arc and ellipse orientations differ.
    /// </summary>
    public static double GetEllipseAngle(Document doc, XYZ p, iCurve iCrv)
    {
        if (mFunction.XYCompare(p, iCrv.StartPoint(), 5, false, 0.01)) return iCrv.ToEllipse().GetEndParameter(0);
        if (mFunction.XYCompare(p, iCrv.EndPoint(), 5, false, 0.01)) return iCrv.ToEllipse().GetEndParameter(1);
        XYZ p0 = GetPointFromCenterEllipse(doc, iCrv.StartPoint(), iCrv);
        XYZ p1 = GetPointFromCenterEllipse(doc, iCrv.Tessellate()[1], iCrv);
        XYZ p2 = GetPointFromCenterEllipse(doc, p, iCrv);
        // A projected p on top of the start or the second point cannot form an arc, so the start
        // parameter is returned.
        if (Math.Round(p0.DistanceTo(p2), 5) <= 0 | Math.Round(p1.DistanceTo(p2), 5) <= 0)
            return iCrv.ToEllipse().GetEndParameter(0);
        Arc ar = Arc.Create(p0, p2, p1);
        double angle = ArcAngleToEllipseAngle(doc, iCrv, ar);
        if (iCrv.IsClockWise() != NiC(ar).IsClockWise()) angle = 2 * Math.PI - angle;
        return angle;
    }
    /// <summary>
    /// Converts the circular angle of arc ar into an ellipse parameter. A helper arc runs from the
    /// major-axis point (centre plus the larger radius along XDirection) to ar's end through ar's
    /// start. Its sweep passes through RadToEllipRad with the larger radius as a and the smaller as
    /// b, and the sweep is complemented to 2π when its orientation differs from ar's.
    /// </summary>
    public static double ArcAngleToEllipseAngle(Document doc, iCurve iCrv, Arc ar)
    {
        double deltaAlfa = ar.GetEndParameter(1);
        iCurve curve = iCrv.iCurveUp(0, "");
        XYZ center = curve.ToEllipse().Center;
        double radiusX = curve.ToEllipse().RadiusX;
        double radiusY = curve.ToEllipse().RadiusY;
        XYZ xDirection = curve.ToEllipse().XDirection;
        XYZ yDirection = curve.ToEllipse().YDirection;
        double a = Math.Max(curve.ToEllipse().RadiusX, curve.ToEllipse().RadiusY);
        double b = Math.Min(curve.ToEllipse().RadiusX, curve.ToEllipse().RadiusY);
        XYZ p0 = center + a * xDirection.Normalize();
        XYZ p1 = ar.GetEndPoint(1);
        XYZ p2 = ar.GetEndPoint(0);
        Arc newAr = Arc.Create(p0, p1, p2);
        double dA = RadToEllipRad(newAr.Length / newAr.Radius, a, b);
        // arcIsClockWise returns boxed bools, so they are compared through
        // Operators.ConditionalCompareObjectNotEqual.
        if (Operators.ConditionalCompareObjectNotEqual(arcIsClockWise(ar), arcIsClockWise(newAr), false)) dA = 2 * Math.PI - dA;
        return dA;
    }
    /// <summary>
    /// An arc or ellipse is clockwise when its normal points down (Z &lt; 0) as seen from above. A
    /// curve that is not an Arc is cast to Ellipse, which throws for other types.
    /// </summary>
    public static object arcIsClockWise(Curve ar)
    {
        if (ar.GetType() == typeof(Arc))
        {
            Arc a = (Arc)ar;
            if (a.Normal.Z < 0d) return true;
            return false;

        }
        else
        {
            Ellipse e = (Ellipse)ar;
            if (e.Normal.Z < 0) return true;
            return false;
        }
    }



    /// <summary>
    /// Maps a circular angle to an ellipse angle with phi = atan(a/b · tanθ), shifted into θ's
    /// quadrant because atan only returns -90°..90°. Exact right angles return directly, since tan
    /// is undefined at 90° and 270°. Example: a=2, b=1, θ=135° gives atan(-2) = -63.4°, plus 180° =
    /// 116.6°.
    /// </summary>
    public static double RadToEllipRad(double Angle, double a, double b)
    {
        while (Angle > 2 * Math.PI) Angle -= 2 * Math.PI;
        double phi = default;
        // The multiples of 90° use exact equality on the converted value, so only angles that
        // convert to exactly these numbers take the shortcut.
        if (mFunction.RadToGrad(Angle) == 0) return 0;
        if (mFunction.RadToGrad(Angle) == 90) return System.Math.PI / 2;
        if (mFunction.RadToGrad(Angle) == 180) return System.Math.PI;
        if (mFunction.RadToGrad(Angle) == 270) return (3d / 2d) * System.Math.PI;
        if (mFunction.RadToGrad(Angle) == 360) return 2 * System.Math.PI;
        switch (Get025(mFunction.RadToGrad(Angle)))
            {
                case 1:
                    {
                        phi = Math.Atan(a / b * Math.Tan(Angle));
                        break;
                    }

                case 2:
                case 3:
                    {
                        phi = Math.Atan(a / b * Math.Tan(Angle));
                        phi += Math.PI;
                        break;
                    }

                case 4:
                    {
                        phi = Math.Atan(a / b * Math.Tan(Angle));
                        phi += 2 * Math.PI;
                        break;
                    }
            }
        return phi;
    }
    /// <summary>
    /// Returns the angle of the bisector of xVec and yVec measured from the (1,1,0) direction,
    /// corrected by the bisector's quadrant and wrapped into 0..2π. Example: xVec (1,0,0) and yVec
    /// (0,1,0) give the bisector (0.707,0.707), which equals (1,1,0) in direction, so the result is
    /// 0.
    /// </summary>
    public static double GetAngleBetweenCoordinateSystems(XYZ xVec, XYZ yVec)
    {
        XYZ dirL = (xVec + yVec).Normalize();
        XYZ pt = new(1, 1, 0);
        double angleVDirL = pt.AngleTo(dirL);

        XYZ zero = new(1, 0, 0);
        double angle0DirL = zero.AngleTo(dirL);
        double angle0Pt = zero.AngleTo(pt);
        if (dirL.X >= 0d & dirL.Y >= 0d) if (angle0DirL < angle0Pt) angleVDirL = 2 * System.Math.PI - angleVDirL;
        if (dirL.X <= 0d & dirL.Y >= 0d) { }
        if (dirL.X <= 0d & dirL.Y <= 0d) if (angle0DirL < angle0Pt) angleVDirL = System.Math.PI - angleVDirL; else angleVDirL = System.Math.PI + angleVDirL;
        if (dirL.X >= 0d & dirL.Y <= 0d) if (angle0DirL < angle0Pt) angleVDirL = 2 * System.Math.PI + angleVDirL; else angleVDirL = 2 * System.Math.PI - angleVDirL;
        while (angleVDirL > 2 * System.Math.PI) angleVDirL -= 2 * System.Math.PI;
        while (angleVDirL < 0) angleVDirL += 2 * System.Math.PI;
        return angleVDirL;
    }
    /// <summary>
    /// Flattens p and the ellipse centre, then returns the point at distance RadiusX from the
    /// centre in p's direction. Example: centre (0,0), RadiusX 3, p (1,1,5) gives about (2.12,
    /// 2.12, 0).
    /// </summary>
    public static XYZ GetPointFromCenterEllipse(Document doc, XYZ p, iCurve iCrv)
    {
        XYZ v1 = mFunction.Z0(p) - mFunction.Z0(iCrv.ToEllipse().Center);
        XYZ NewP = mFunction.Z0(iCrv.ToEllipse().Center) + v1.Normalize() * iCrv.ToEllipse().RadiusX;
        return NewP;
    }
    /// <summary>
    /// Quadrant of an angle given in degrees: [0,90) gives 1 up to [270,360) giving 4, so 90 gives
    /// 2. Values outside 0..360 give 0.
    /// </summary>
    public static int Get025(double alfaGrd)
    {
        int vget0251 = default;
        if (alfaGrd >= 0d & alfaGrd < 90d) vget0251 = 1;
        else if (alfaGrd >= 90d & alfaGrd < 180d) vget0251 = 2;else if (alfaGrd >= 180d & alfaGrd < 270d) vget0251 = 3;
        else if (alfaGrd >= 270d & alfaGrd < 360d) vget0251 = 4;

        return vget0251;
    }

    /// <summary>
    /// Walks the list backwards and merges each pair of consecutive lines that touch at 3 places
    /// and share a unit direction at 2 places. The merged line replaces the first, and the second
    /// is removed. Walking backwards keeps the lower indices valid after removal. The casts to Line
    /// throw if a touching pair includes another curve type. Returns null.
    /// </summary>
    public static object UnionOneDirectionVectors(ref List<Curve> ExistingEarth)
    {
        object UnionOneDirectionVectorsRet = default;
        int iCount = ExistingEarth.Count - 2;
        for (int i = iCount; i >= 0; i += -1)
            if (mFunction.XYZCompare(ExistingEarth[i + 1].GetEndPoint(0), ExistingEarth[i].GetEndPoint(1), 3))
            {
                Line lnba0 = (Line)ExistingEarth[i];
                Line lnba1 = (Line)ExistingEarth[i + 1];
                if (mFunction.XYZCompare(lnba0.Direction.Normalize(), lnba1.Direction.Normalize(), 2))
                {
                    ExistingEarth[i] = (Curve)Line.CreateBound(ExistingEarth[i].GetEndPoint(0), ExistingEarth[i + 1].GetEndPoint(1));
                    ExistingEarth.RemoveAt(i + 1);
                }
            }
        return UnionOneDirectionVectorsRet;
    }
    /// <summary>
    /// Creates or extends a group named pstrGroupName. An empty id list returns null before
    /// anything changes. Without a group of that name, a new group is made from ids and its type
    /// renamed. With one, the first match is ungrouped and deleted, the document regenerated, and a
    /// new group built from its old members plus ids. Must run inside an open transaction.
    /// </summary>
    public static Group MakeGroup(Document doc, string pstrGroupName, List<ElementId> ids)
    {
        Group redRet;
        // The name comparison passes false for text compare, so group names must match exactly,
        // including case.
        List<Element> GetGroupList = new FilteredElementCollector(doc).OfClass(typeof(Group)).ToList().Where((X) => Operators.CompareString(X.Name, pstrGroupName, false) == 0).ToList();
        if (ids.Count == 0) return null;
        if (!GetGroupList.Any())
        {
            redRet = doc.Create.NewGroup(ids);
            redRet.GroupType.Name = pstrGroupName;
        }
        else
        {
            redRet = (Group)GetGroupList[0];
            List<ElementId> lstIdsGr = (List<ElementId>)redRet.GetMemberIds();
            redRet.UngroupMembers();
            doc.Delete(redRet.Id);
            doc.Regenerate();
            // Union drops ids that were already members, so each element enters the group once.
            var lstIds = lstIdsGr.Union(ids).ToList();
            redRet = doc.Create.NewGroup(lstIds);
            redRet.GroupType.Name = pstrGroupName;
        }
        return redRet;
    }
  


    public static XYZ NewXYZ(double x, double y, double z)
    {
        return new XYZ(x, y, z);
    }

    /// <summary>
    /// Returns evenly spaced points on the straight chord from start to end, not on the curve
    /// itself. cnt is the number of segments, and points for i from 1 to cnt-2 are added. Example:
    /// length 10 with segment 3 gives cnt = ceil(10/3) = 4, and points at 2.5 and 5 along the
    /// chord.
    /// </summary>
    public static List<XYZ> tessellatePoints(Curve c, double segmentLength)
    {
        List<XYZ> points = new();
        // A curve shorter than the segment uses its own length, so cnt becomes 1 and no points are
        // returned.
        if (c.Length <= segmentLength) segmentLength = c.Length;
        long cnt = Convert.ToInt64(Math.Ceiling(c.Length / segmentLength));
        XYZ pStart = c.GetEndPoint(0);
        XYZ pEnd = c.GetEndPoint(1);
        var loopTo = cnt - 2L;
        for (long i = 1L; i <= loopTo; i++)
            points.Add(new XYZ((pEnd.X - pStart.X) / cnt * i + pStart.X, (pEnd.Y - pStart.Y) / cnt * i + pStart.Y, (pEnd.Z - pStart.Z) / cnt * i + pStart.Z));
        return points;
    }


    /// <summary>
    /// Tests every ordered pair of distinct curves with mFunction.IsIntersection and records each
    /// hit as [i, j]. A symmetric test therefore yields both [i, j] and [j, i].
    /// </summary>
    public static List<List<int>> getListCurveIntersection(Document doc, List<Curve> lst)
    {
        List<List<int>> lstRet = new();
        int iCount = lst.Count - 1;
        for (int i = 0; i <= iCount; i++)
        {
            int jCount = lst.Count - 1;
            for (int j = 0; j <= jCount; j++)
            {
                if (i == j) continue;
                if (mFunction.IsIntersection(doc, lst[i], lst[j]))
                {
                    List<int> lstint = new();
                    lstint.Add(i);
                    lstint.Add(j);
                    lstRet.Add(lstint);
                }
            }
        }
        return lstRet;
    }


    /// <summary>
    /// For each loop, a curve shorter than 1.5 is merged with the curve after it: two non-cyclic
    /// curves become one line from the first's start to the second's end, and two arcs with equal
    /// radius and centre at 5 places become one arc. Each loop is rebuilt through
    /// mFunction.ListOfCurvToCurveLoop.
    /// </summary>
    public static List<CurveLoop> JoinCurveFromCurveLoopWithLittleDist(List<CurveLoop> lstcrvLoop)
        {
            List<CurveLoop> lstRetCurveLoop = new();
            int iCount = lstcrvLoop.Count - 1;
            List<Curve> lst;
            for (int n = 0; n <= iCount; n++)
            {
                lst = lstcrvLoop[n].ToList();
                for (int i = 0; i < lst.Count - 1; i++)
                    if (lst[i].Length < 1.5)
                    {

                        // Non-cyclic neighbours are cast to Line, so a short non-cyclic curve
                        // followed by a spline or other non-line curve makes the cast throw.
                        if (!lst[i].IsCyclic & !lst[i + 1].IsCyclic)
                        {
                            Line ln0 = (Line)lst[i];
                            Line ln1 = (Line)lst[i + 1];
                            lst[i] = Line.CreateBound(ln0.GetEndPoint(0), ln1.GetEndPoint(1));
                            lst.RemoveAt(i + 1);
                        }

                    // The first merge can leave i as the last index, so i + 1 < lst.Count is
                    // checked before lst[i + 1] is read; && stops the test there.
                    if (i + 1 < lst.Count && lst[i].IsCyclic & lst[i+1].IsCyclic)
                        {
                            Arc ar0 = (Arc)lst[i];
                            Arc ar1 = (Arc)lst[i + 1];
                            if (Math.Round(ar0.Radius,5) == Math.Round(ar1.Radius,5) & mFunction.XYZCompare(ar0.Center,ar1.Center,5))
                            {
                                // The third point of the three-point arc is the first arc's end
                                // passed through mFunction.Z0.
                                lst[i] = Arc.Create(ar0.GetEndPoint(0), ar1.GetEndPoint(1), mFunction.Z0(lst[i].GetEndPoint(1)));
                                lst.RemoveAt(i + 1);
                            }
                        }
                    }
            lstRetCurveLoop.Add(mFunction.ListOfCurvToCurveLoop(lst, false));
            }
            return lstRetCurveLoop;
        }

    /// <summary>
    /// Builds a non-periodic HermiteSpline through P, filling gaps longer than 0.17 with extra
    /// points. The extra points come from MagicTessellate(0.5) on a two-point iCurve spanning the
    /// gap. A penultimate point closer than 0.1 to the gap's end is dropped. Every gap after the
    /// first drops its first point, because the previous gap already added it.
    /// </summary>
    public static HermiteSpline DrobSplinePoints(List<XYZ> P)
    {
        List<XYZ> listpoints = new();
        HermiteSpline spline;
        int iCount = P.Count - 2;
        for (int i = 0; i <= iCount; i++)
            if (P[i].DistanceTo(P[i + 1]) > 0.17d)
            {
                iCurve crv = new(P[i], P[i + 1], (Document)null, 0.0001d);
                List<XYZ> points = crv.MagicTessellate(0.5d);
                if (points[points.Count - 2].DistanceTo(points[points.Count - 1]) < 0.1d) points.RemoveAt(points.Count - 2);
                if (i != 0) points.RemoveAt(0);
                listpoints.AddRange(points);
            }
            else
            {
                // Short gaps add only the end point; the first gap also adds P[0], so each point
                // appears once.
                if (i == 0) listpoints.Add(P[i]);
                listpoints.Add(P[i + 1]);
            }
        spline = HermiteSpline.Create(listpoints, false);
        return spline;
    }

    /// <summary>
    /// Resets the five material outputs: mid grey surface colour, black background and foreground
    /// colours, and no pattern for either.
    /// </summary>
    public static void SetDefaultWallMaterialParameters(ref Autodesk.Revit.DB.Color MatColor, ref Autodesk.Revit.DB.Color MatBackgroundColor, ref ElementId MatBackgroundPatternId, ref Autodesk.Revit.DB.Color MatForegroundColor, ref ElementId MatForegroundPatternId)
    {
        MatColor = new Autodesk.Revit.DB.Color(127, 127, 127);
        MatBackgroundColor = new Autodesk.Revit.DB.Color(0, 0, 0);
        MatBackgroundPatternId = ElementId.InvalidElementId;
        MatForegroundColor = new Autodesk.Revit.DB.Color(0, 0, 0);
        MatForegroundPatternId = ElementId.InvalidElementId;
    }

    /// <summary>
    /// Packs RGB into one integer with red in the low byte. Example: (255, 128, 0) gives 255 +
    /// 32768 = 33023. Channel values above 255 overflow into the next channel, so green 256 equals
    /// blue 1.
    /// </summary>
    public static int ToColorParameterValue(int red, int green, int blue)
    {
        return red + (green << 8) + (blue << 16);
    }





    /// <summary>
    /// Sets only the surface foreground pattern and its colour; requires an open transaction.
    /// </summary>
    public static void SetPatternAndColorMaterial(ref Autodesk.Revit.DB.Material mat, Autodesk.Revit.DB.Color c, ElementId PatternId)
    {
        mat.SurfaceForegroundPatternColor = c;
        mat.SurfaceForegroundPatternId = PatternId;
    }
    /// <summary>
    /// Turns masking off on the filled region type; requires an open transaction.
    /// </summary>
    public static void DisableMasking(ref FilledRegionType regType)
    {
        regType.IsMasking = false;
    }

    /// <summary>
    /// Sets the foreground pattern and its colour on the filled region type; requires an open
    /// transaction.
    /// </summary>
    public static void setForegroundForFilledRegionType(ref FilledRegionType regType, ElementId patternId, Autodesk.Revit.DB.Color c)
    {
        regType.ForegroundPatternId = patternId;
        regType.ForegroundPatternColor = c;
    }
    /// <summary>
    /// Returns a boxed true when the wall has an owner id and some stacked wall in the document
    /// carries that id.
    /// </summary>
    public static object isWallInStack(Document doc, ElementId WallId)
    {
        Wall wall = (Wall)doc.GetElement(WallId);
        if (!Information.IsNothing(wall.StackedWallOwnerId))
        {
            var st = new FilteredElementCollector(doc).OfClass(typeof(Wall)).ToList().Cast<Wall>().Where((Wall f) => f.IsStackedWall & f.Id == wall.StackedWallOwnerId);
            if (st.Any()) return true;
        }
        return false;
    }
    /// <summary>
    /// Member ids of a stacked wall; any other wall gives an empty list.
    /// </summary>
    public static List<ElementId> getWallIdsInsideStacked(Document doc, ElementId WallId)
    {
        List<ElementId> lstRet = new();
        Wall w = (Wall)doc.GetElement(WallId);
        if (w.IsStackedWall) return (List<ElementId>)w.GetStackedWallMemberIds();
        return lstRet;
    }

    /// <summary>
    /// For a stack member with an owner id, returns the owning stacked wall's id; otherwise the
    /// wall's own id.
    /// </summary>
    public static ElementId GetParentStackWall(Wall WW)
    {
        if (WW.IsStackedWallMember & !Information.IsNothing(WW.StackedWallOwnerId)) return WW.StackedWallOwnerId;
        return WW.Id;
    }
    /// <summary>
    /// True when a chain of more than two sections closes on itself: the first section's wall start
    /// or end, taken through mFunction.ZUp at 0, lies within 0.001 of the last section's CrvZ0.
    /// Each section's id is used as an index into WAMpTemp.
    /// </summary>
    public static object IsUroboros(List<clSection> LoLi, List<clWallAnaliticModel> WAMpTemp)
    {
        if (!(LoLi.Count > 2)) return false;
        int idm = LoLi[0].id;
        clWallAnaliticModel wam = WAMpTemp[idm];
        int idl = LoLi[LoLi.Count - 1].id;
        clWallAnaliticModel waml = WAMpTemp[idl];
        XYZ p0 = mFunction.ZUp(wam.StartPoint, 0d);
        XYZ p1 = mFunction.ZUp(wam.EndPoint, 0d);
        if (NiC(waml.CrvZ0).IsBelong(p0, 0.001, false) | NiC(waml.CrvZ0).IsBelong(p1, 0.001, false)) return true;
        return false;
    }
    /// <summary>
    /// Merges chains of wall sections whose ends meet, skipping closed chains. When chain j's curve
    /// has an end within JoinEps of chain i's curve, the two are joined, both removed, the joined
    /// chain appended, and the search restarted. Each join removes one chain, so the loop ends.
    /// </summary>
    public static void UNIONLOL(Document doc, ref List<List<clSection>> LoLTemp, ref List<clWallAnaliticModel> WAMpTemp)
    {
        double JoinEps = 0.1d;
        int i = 0;
        // объединяем все простые
        while (!(i > LoLTemp.Count - 1))
            if (Conversions.ToBoolean(IsUroboros(LoLTemp[i], WAMpTemp))) i += 1;
            else
            {
                iCurve baseCurve = GetWallCurve(doc, LoLTemp[i], WAMpTemp);
                int j = 0;
                while (!(j > LoLTemp.Count - 1))
                    if (i == j) j += 1;
                    else if (Conversions.ToBoolean(IsUroboros(LoLTemp[j], WAMpTemp))) j += 1;
                    else
                    {
                        iCurve nextCurve = GetWallCurve(doc, LoLTemp[j], WAMpTemp);
                        if (baseCurve.IsBelong(nextCurve.StartPoint(), JoinEps, false) | baseCurve.IsBelong(nextCurve.EndPoint(), JoinEps, false))
                        {
                            List<clSection> lo = new();
                            lo.AddRange(LoLTemp[i]);
                            // When j's start is nearer i's curve, j's sections follow i's.
                            // Otherwise the backward insert at 0 places j's sections, in their own
                            // order, in front of i's.
                            if (baseCurve.Distance(nextCurve.StartPoint()) < baseCurve.Distance(nextCurve.EndPoint()))
                                lo.AddRange(LoLTemp[j]);
                            else
                            {
                                var loopTo = LoLTemp[j].Count - 1;
                                for (int a = loopTo; a >= 0; a += -1)
                                    lo.Insert(0, LoLTemp[j][a]);
                            }

                            // The larger index is removed first so the smaller one still points at
                            // the right chain.
                            if (j > i)
                            {
                                LoLTemp.RemoveAt(j);
                                LoLTemp.RemoveAt(i);
                            }
                            else
                            {
                                LoLTemp.RemoveAt(i);
                                LoLTemp.RemoveAt(j);
                            }

                            LoLTemp.Add(lo);
                            // After the break, i += 1 below turns -1 into 0, so the search starts
                            // again from the first chain.
                            i = -1;
                            break;
                        }
                        else
                        {
                            j += 1;
                        }
                    }
                i += 1;
            }
    }
    /// <summary>
    /// Straight curve between the two free ends of a chain, raised by the first wall's base offset.
    /// A single section uses its own start and end. Otherwise, at each end of the chain, the
    /// endpoint farther from the neighbouring wall's curve is taken. Example: a chain A-B-C uses
    /// A's end away from B and C's end away from B.
    /// </summary>
    private static iCurve GetWallCurve(Document doc, List<clSection> LoLi, List<clWallAnaliticModel> WAMpTemp)
    {
        int idm = LoLi[0].id;
        clWallAnaliticModel wam = WAMpTemp[idm];
        Parameter param = doc.GetElement(wam.WallId).get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
        double baseOffset = param.AsDouble();
        if (LoLi.Count == 1)
        {
            XYZ p00 = mFunction.ZUp(wam.StartPoint, baseOffset);
            XYZ p01 = mFunction.ZUp(wam.EndPoint, baseOffset);
            iCurve crv0 = new(p00, p01);
            return crv0;
        }

        int idlv = LoLi[LoLi.Count - 1].id;
        clWallAnaliticModel waml = WAMpTemp[idlv];
        int idf = LoLi[1].id;
        clWallAnaliticModel walf = WAMpTemp[idf];
        iCurve crvs;
        crvs = NiC(walf.Crv);
        XYZ p0;
        if (crvs.Distance(wam.StartPoint) < crvs.Distance(wam.EndPoint)) p0 = mFunction.ZUp(wam.EndPoint, baseOffset);
        else p0 = mFunction.ZUp(wam.StartPoint, baseOffset);
        int idls = LoLi[LoLi.Count - 2].id;
        clWallAnaliticModel walls = WAMpTemp[idls];
        crvs = NiC(walls.Crv);
        XYZ p1;
        if (crvs.Distance(waml.StartPoint) < crvs.Distance(waml.EndPoint)) p1 = mFunction.ZUp(waml.EndPoint, baseOffset);
        else p1 = mFunction.ZUp(waml.StartPoint, baseOffset);
        iCurve crv = new(p0, p1);
        return crv;
    }

    /// <summary>
    /// Splits each chain at the first adjacent pair where either wall's CrvZ0 lies within the
    /// other's (tolerance 0.001). The sections after the split go into a new chain inserted right
    /// after, so the outer loop reaches it next and can split it again. Example: [A,B,C,D] with C
    /// inside B becomes [A,B] and [C,D].
    /// </summary>
    public static void ParseLoL(ref List<List<clSection>> LoLTemp, ref List<clWallAnaliticModel> WAMpTemp)
    {
        int n = 0;
        while (!(n > LoLTemp.Count - 1))
            if (!(LoLTemp[n].Count > 1)) n += 1;
            else
            {
                int jCount = LoLTemp[n].Count - 2;
                for (int j = 0; j <= jCount; j++)
                {
                    int prevId = LoLTemp[n][j].id;
                    int idx = LoLTemp[n][j + 1].id;
                    iCurve crv1 = new(WAMpTemp[prevId].CrvZ0);
                    iCurve crv2 = new(WAMpTemp[idx].CrvZ0);
                    if (crv1.IsCurveInAnotherCurve(crv2, 0.001) | crv2.IsCurveInAnotherCurve(crv1, 0.001))
                    {
                        List<clSection> nextLo = new();
                        nextLo.AddRange(LoLTemp[n].Skip(j + 1));
                        LoLTemp.Insert(n + 1, nextLo);
                        LoLTemp[n].RemoveRange(j + 1, LoLTemp[n].Count - j - 1);
                        break;
                    }
                }
                n += 1;
            }
    }
    /// <summary>
    /// Builds a curve of c1's type from pStart to pEnd and returns null when they meet in plan.
    /// Lines become bound lines, and arcs become three-point arcs through c1's second tessellated
    /// point. Splines join c1's tessellated points with the part of c2 beyond c1's end, reversed
    /// when pEnd is c2's first point. Other curve types return null.
    /// </summary>
    public static Curve JoinCurves(Curve c1, Curve c2, XYZ pStart, XYZ pEnd)
    {
        bool getIndex(XYZ f)
        {
            return mFunction.XYCompare(f, pEnd, 10, false, 0.01);
        }
        bool getIndexs(XYZ f)
        {
            return mFunction.XYCompare(f, c1.GetEndPoint(1), 10, false, 0.01);
        }
        Curve crvRet = null;
        if (mFunction.XYCompare(pStart, pEnd, 5, false, 0.01)) return null;
        Type t = c1.GetType();
        if (t == typeof(Line))
        {
            crvRet = Line.CreateBound(pStart, pEnd);
        }
        else if (t == typeof(Arc))
        {
            crvRet = Arc.Create(pStart, pEnd, c1.Tessellate()[1]);
        }
        else if (t == typeof(HermiteSpline))
        {
            List<XYZ> ptArr = (List<XYZ>)c1.Tessellate();
            // i finds pEnd in c2's tessellation and iSecond finds c1's end; FindIndex returns -1
            // when a point is not found.
            int i = c2.Tessellate().ToList().FindIndex(getIndex);
            int iSecond = c2.Tessellate().ToList().FindIndex(getIndexs);
            if (i != 0)
            {
                var second = c2.Tessellate().Skip(iSecond).ToList();
                ptArr.AddRange(second);
                crvRet = HermiteSpline.Create(ptArr, false);
            }
            else
            {
                var second = c2.Tessellate().Skip(c2.Tessellate().Count - iSecond).ToList();
                second.Reverse();
                ptArr.AddRange(second);
                crvRet = HermiteSpline.Create(ptArr, false);
            }
        }
        return crvRet;
    }
    /// <summary>
    /// Compares exact runtime types, so Line against Arc is true and two arcs are false.
    /// </summary>
    public static bool IsDifferentTypeCurve(Curve crv1, Curve crv2)
    {
        if (!(crv1.GetType() == crv2.GetType())) return true;
        return false;
    }
    /// <summary>
    /// True when loc0's lowest endpoint is at or above loc1's highest, so loc0 sits on loc1 or
    /// above it with a gap. Example: loc0 spanning Z 10..20 and loc1 spanning Z 0..10 give true.
    /// Endpoints alone are used, so curves bulging in Z between their ends are not considered.
    /// </summary>
    public static bool IsVerticalGap(List<Curve> loc0, List<Curve> loc1)
    {
        double min = loc0.Select((Curve f) => Math.Min(f.GetEndPoint(0).Z, f.GetEndPoint(1).Z)).ToList().Min();
        double max = loc1.Select((Curve f) => Math.Max(f.GetEndPoint(0).Z, f.GetEndPoint(1).Z)).ToList().Max();
        if (min >= max) return true;
        return false;
    }
    /// <summary>
    /// Moves the curves by going through a CurveLoop built by mFunction.ListOfCurvToCurveLoop, then
    /// replaces the caller's list with the transformed curves.
    /// </summary>
    public static void TransformListOfCurve(ref List<Curve> lst, Transform transfMove)
    {
        CurveLoop crvLoop = mFunction.ListOfCurvToCurveLoop(lst, false);
        crvLoop.Transform(transfMove);
        lst = crvLoop.ToList();
    }
    /// <summary>
    /// Ray-casting containment test in plan. A point within eps of any curve counts as outside.
    /// Axis-parallel rays from p are extended past the extent of the curves' start points. A ray
    /// that meets the boundary an odd number of times marks p as inside. The intersection call is
    /// chosen by the version number, like in CreateEllipseBy2Points.
    /// </summary>
    public static bool isPointInsideCurveList(Document doc, XYZ p, List<Curve> MainLst)
    {
        int count = 0;
        double eps = 0.001d;
        double minX = MainLst.Select((Curve f) => f.GetEndPoint(0).X).Min();
        double minY = MainLst.Select((Curve f) => f.GetEndPoint(0).Y).Min();
        double maxX = MainLst.Select((Curve f) => f.GetEndPoint(0).X).Max();
        double maxY = MainLst.Select((Curve f) => f.GetEndPoint(0).Y).Max();
        var lstLn = new List<Line>();
        Line lNegX = Line.CreateBound(p, new(Math.Min(minX - 1d, p.X - 1d), p.Y, p.Z));
        Line lPosX = Line.CreateBound(p, new(Math.Max(maxX + 1d, p.X + 1d), p.Y, p.Z));
        Line lPosY = Line.CreateBound(p, new(p.X, Math.Max(maxY + 1d, p.Y + 1d), p.Z));
        Line lNegY = Line.CreateBound(p, new(p.X, Math.Min(minY - 1d, p.Y + 1d), p.Z));
        lstLn.Add(lNegX);
        lstLn.Add(lPosX);
        lstLn.Add(lPosY);
        lstLn.Add(lNegY);
        int iCount = lstLn.Count - 1;
        for (int i = 0; i < iCount; i++)
        {
            var arrPoint = new List<XYZ>();
            foreach (Curve crv in MainLst)
            {
                if (crv.Distance(p) < eps)
                    return false;
                var note = new List<XYZ>();
                var v = Convert.ToInt32(doc.Application.VersionNumber);
                if (v < 2027)
                    note = GeomUtils.GetCurvesPointsOld(lstLn[i], crv);
                else
                    note = GeomUtils.GetCurvesPointsNew(lstLn[i], crv);
                if (note.Any())
                {
                    int jCount = note.Count - 1;
                    for (int j = 0; j <= jCount; j++)
                        arrPoint.Add(note[j]);
                }
            }
            // Получили вспомогательческую линию, надо проверить чётность количества пересечений.
            count = arrPoint.Distinct(new XYZComparer()).ToList().Count;
            if (count % 2 == 1) return true;
        }
        return false;
    }
    /// <summary>
    /// Copies the ids of all elements in the array, in order.
    /// </summary>
    public static List<ElementId> ElementArrayToListOfElementId(ElementArray arr)
    {
        List<ElementId> lst = new();
        int iCount = arr.Size - 1;
        for (int i = 0; i <= iCount; i++)
            lst.Add(arr[i].Id);
        return lst;
    }
    /// <summary>
    /// Counts the walls in lst0 that are also in Podsch, excluding W itself, members of W's own
    /// stack, and walls whose curve lies within W's curve or contains it at tolerance 0.001.
    /// </summary>
    public static int GetCountTouching(Document doc, Wall W, List<ElementId> lst0, List<ElementId> Podsch)
    {
        int Count = 0;
        int iCount = lst0.Count - 1;
        for (int i = 0; i <= iCount; i++)
        {
            if (lst0[i] == W.Id) continue;
            if (!Podsch.Contains(lst0[i])) continue;
            Wall W1 = (Wall)doc.GetElement(lst0[i]);
            if (W.IsStackedWallMember & W1.IsStackedWallMember)
                if (W.StackedWallOwnerId == W1.StackedWallOwnerId)   // not use parent 
                    continue;
            iCurve i0 = new(W);
            iCurve i1 = new(W1);
            if (i0.IsCurveInAnotherCurve(i1, 0.001))
                continue;   // not use stack inside wall
            if (i1.IsCurveInAnotherCurve(i0, 0.001))
                continue;  // not use stack inside wall
            Count += 1;
        }
        return Count;
    }
    /// <summary>
    /// Reduces a selection so that each stack with selected members is represented by one member,
    /// the longest selected one, and keeps selected walls outside stacks and non-wall elements.
    /// Members are compared by location-curve length; on equal lengths the first found is kept.
    /// </summary>
    public static List<ElementId> DistinctWallInStack(Document doc, ICollection<ElementId> allWallIds)
    {
        var lstElseWToDig = new List<ElementId>();
        var lstelse = new List<ElementId>();
        lstelse.AddRange(allWallIds);
        var selse = lstelse.Select((ElementId f) => doc.GetElement(f)).ToList();
        var elseWToDig = selse.Where((Element f) => f.GetType() == typeof(Wall)).ToList().Cast<Wall>(); // element can be roof, etc
        var stWToDig = elseWToDig.Where((Wall f) => f.IsStackedWallMember).ToList(); // wall selected by user that belons to stack
        var sAll = lstelse.Select((ElementId f) => doc.GetElement(f)).ToList();
        var elseW = sAll.Where((Element f) => f.GetType() == typeof(Wall)).ToList().Cast<Wall>();
        var ElseWToDig = elseW.Where((Wall f) => !f.IsStackedWallMember).ToList(); // not stacked wall selected by user
        var lstElseWithoutStack = ElseWToDig.Select((Wall f) => f.Id).ToList();
        var lstnoWall = lstelse.Select((ElementId f) => doc.GetElement(f)).ToList().Where((Element f) => f.GetType() != typeof(Wall)).ToList().Select((Element f) => f.Id).ToList(); // other elements selected by user - roof slab, etc
        var lstIdStElseW = stWToDig.Select((Wall f) => f.StackedWallOwnerId).ToList().Distinct().ToList(); // stacked walls whose members the user selected
        // Pairs each owning stack id with the greatest location-curve length among its selected
        // members.
        var lstMaxLen = lstIdStElseW.GroupJoin(stWToDig, (ElementId ff) => ff, (Wall f) => f.StackedWallOwnerId, (ElementId ff, IEnumerable<Wall> f) => new { StackedId = ff, MaxLen = f.Select((Wall aa) => ((LocationCurve)aa.Location).Curve.Length).ToList().Max() }).ToList();
        for (int i = 0; i < stWToDig.Count; i++)  // keep the longest member wall of each stack
        {
            var idel = stWToDig[i];
            // sel is non-empty only when this member belongs to a stack in the list and its length
            // equals that stack's maximum.
            var sel = lstMaxLen.Where(f => f.StackedId == idel.StackedWallOwnerId & ((LocationCurve)idel.Location).Curve.Length == f.MaxLen).ToList().Select(f => idel.Id).ToList();
            if (sel.Count > 0)
            {
                lstElseWToDig.Add(idel.Id);
                var sel1 = stWToDig.Where((Wall f) => f.StackedWallOwnerId == idel.StackedWallOwnerId).ToList();
                stWToDig = stWToDig.Except(sel1).ToList();
                // After a stack's member is picked, all its members leave stWToDig and the scan
                // restarts from index 0 of the shortened list.
                i = -1;
            }
        }
        // Union also drops duplicate ids across the three groups.
        var ret = lstElseWToDig.Union(lstElseWithoutStack).Union(lstnoWall).ToList();
        return ret;
    }
    /// <summary>
    /// Returns the walls in lst whose curve passes within 0.45 of the larger width of W and that
    /// wall, measured from W's start (Position 0) or end (any other value). Example: widths 0.8 and
    /// 1.0 give eps 0.45. W itself is returned if lst holds it, because its own curve passes
    /// through pBase.
    /// </summary>
    public static List<ElementId> BelongWall(Document doc, Wall W, List<ElementId> lst, int Position)
    {
        var lstRet = new List<ElementId>();
        iCurve cu = new(W);
        XYZ pBase;
        if (Position == 0)
            pBase = cu.StartPoint();
        else
            pBase = cu.EndPoint();

        int iCount = lst.Count - 1;
        for (int i = 0; i <= iCount; i++)
        {
            Element e = doc.GetElement(lst[i]);
            if (e.GetType() != typeof(Wall)) continue;
            Wall w = (Wall)e;
            double eps = Math.Max(W.Width, w.Width) * 0.45d;
            iCurve iCln = new(w);
            if (iCln.IsBelong(pBase, eps, false))
                lstRet.Add(w.Id);
        }
        return lstRet;
    }
        /// <summary>
        /// Projects p onto curve iC along a line from p towards the nearer end of a wall's
        /// flattened WLC. The wall chosen is the one whose CR.CorrectCurveReference is nearest p.
        /// It returns the intersection nearest p, or p itself when there is none. Any exception
        /// also gives p, including a zero direction when p already sits on that wall end.
        /// </summary>
        public static XYZ GetPlaneSectionPoint(XYZ p, List<clWall> lWall, iCurve iC)
        {
            XYZ ret;
            try
            {
                int n = 0;
                double len = lWall[0].CR.CorrectCurveReference.Distance(p);
                int iCount = lWall.Count - 1;
                for (int i = 0; i <= iCount; i++)
                    if (lWall[i].CR.CorrectCurveReference.Distance(p) < len)
                    {
                        n = i;
                        len = lWall[i].CR.CorrectCurveReference.Distance(p);
                    }

                iCurve crv = NiC(lWall[n].WLC).iCurveUp(0, "");
                XYZ p0;
                if (p.DistanceTo(crv.StartPoint()) < p.DistanceTo(crv.EndPoint()))
                    p0 = crv.StartPoint();
                else
                    p0 = crv.EndPoint();
                var l = Line.CreateUnbound(p, (p0 - p).Normalize());
                var lsPlaneSection = (List<XYZ>)iC.GetIntersection(l);
                if (lsPlaneSection.Count < 1)
                {
                    ret = p;
                }
                else if (lsPlaneSection.Count == 1)
                {
                    ret = lsPlaneSection[0];
                }
                else
                {
                    XYZ min = lsPlaneSection[0];
                    foreach (XYZ i in lsPlaneSection)
                    {
                        if (i.DistanceTo(p) < min.DistanceTo(p))
                            min = i;
                    }
                    ret = min;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ret = p;
                ProjectData.ClearProjectError();
            }
            return ret;
        }
        /// <summary>
        /// True when two collinear curves (tolerance 0.1) lie side by side within MaxWidth and the
        /// shorter one, moved onto the longer, fits inside it. The shift is the vector from the
        /// shorter curve's start to its projection on the longer curve. Example: parallel wall
        /// curves 0.3 apart with MaxWidth 0.5 pass the distance check, and containment is then
        /// tested at 0.001.
        /// </summary>
        public static bool isCurveInCurve(iCurve crv1, iCurve crv2, double MaxWidth)
        {
            iCurve crv3;
            iCurve crv4;
            double d;
            XYZ p1;
            XYZ direction;
            Transform transform;
            if (!Conversions.ToBoolean(crv1.IsCollinear(crv2, 0.1))) return false;
            if (crv1.Length() < crv2.Length())
            {
                crv4 = crv1;
                crv3 = crv2;
            }
            else
            {
                crv4 = crv2;
                crv3 = crv1;
            }
            d = crv3.Distance(crv4.StartPoint());
            if (d > MaxWidth) return false;
            p1 = crv3.C.Project(crv4.StartPoint()).XYZPoint;
            direction = (p1 - crv4.StartPoint());
            transform = new Transform(Transform.CreateTranslation(direction));
            crv4 = NiC(crv4.C.CreateTransformed(transform));
            if (crv3.IsCurveInAnotherCurve(crv4, 0.001)) return true;
            return false;
        }

        /// <summary>
        /// Folds a line shorter than 0.01 into the line before it: the preceding line is extended
        /// to the short line's end, and the short line is removed. i is stepped back so the same
        /// index is checked again against its new neighbour. The input list changes in place, and a
        /// copy is returned.
        /// </summary>
        public static List<Curve> DelSmallCurves(List<Curve> lstCurve)
        {
            int i = 0;
            while (!(i > lstCurve.Count - 2))
            {
                if (Conversions.ToBoolean(Operators.AndObject(lstCurve[i].GetType() == typeof(Line), lstCurve[i + 1].GetType() == typeof(Line))))
                {
                    if (lstCurve[i + 1].Length < 0.01d)
                    {
                        lstCurve[i] = Line.CreateBound(lstCurve[i].GetEndPoint(0), lstCurve[i + 1].GetEndPoint(1));
                        lstCurve.RemoveAt(i + 1);
                        i += -1;
                    }
                }

                i += 1;
            }
            return lstCurve.ToList();
        }
        /// <summary>
        /// True when p lies within 0.001 of any curve after the curve is flattened with iCurveUp at
        /// level 0.
        /// </summary>
        public static bool CheckDistance(List<Curve> LoCrv, XYZ p)
        {
            int iCount = LoCrv.Count - 1;
            for (int i = 0; i <= iCount; i++)
            {
                iCurve crvz0 = NiC(LoCrv[i]).iCurveUp(0, "");
                if (crvz0.Distance(p) < 0.001)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Reorders curves in place into a chain. For each position it searches the later curves
        /// for one whose start, or else its end, meets the current curve's end, and moves it into
        /// the next slot, reversed when its end matched. A curve with no match leaves the order
        /// from there on unchanged.
        /// </summary>
        public static void SortCurvesContiguous(IList<Curve> curves)
        {
            double dMaxCurveGap = 1.0 / 12.0;
            // The gap limit is (1/12)/16 ≈ 0.0052 and is compared directly with DistanceTo, not
            // with a squared distance.
            double dMaxCurveGapSq = dMaxCurveGap / 16;

            int n = curves.Count;

            for (int curveOuter = 0; curveOuter < n; ++curveOuter)
            {
                Curve curveOut = curves[curveOuter];
                XYZ ptOut = curveOut.GetEndPoint(1);

                bool connectionFound = (curveOuter + 1) >= n;

                for (int curveInner = curveOuter + 1; curveInner < n; ++curveInner)
                {
                    XYZ ptIn = curves[curveInner].GetEndPoint(0);

                    // Strictly less than the limit, so a gap exactly equal to it does not connect.
                    if (dMaxCurveGapSq > ptIn.DistanceTo(ptOut))
                    {
                        if ((curveOuter + 1) != curveInner)
                        {
                            Curve c = curves[curveOuter + 1];
                            curves[curveOuter + 1] = curves[curveInner];
                            curves[curveInner] = c;
                        }

                        connectionFound = true;
                        break;
                    }

                    ptIn = curves[curveInner].GetEndPoint(1);

                    if (dMaxCurveGapSq > ptIn.DistanceTo(ptOut))
                    {
                        if ((curveOuter + 1) == curveInner)
                        {
                            // When the matching curve is already next, reversing it in its slot is
                            // enough; otherwise the reversed curve and the occupant of the next
                            // slot swap places.
                            curves[curveOuter + 1] = curves[curveOuter + 1].CreateReversed();
                        }
                        else
                        {
                            Curve c = curves[curveOuter + 1];
                            curves[curveOuter + 1] = curves[curveInner].CreateReversed();
                            curves[curveInner] = c;
                        }

                        connectionFound = true;
                        break;
                    }
                }
            }
        }
    
    /// <summary>
    /// True when p lies inside (or on) the rectangle bl, br, tr, tl in plan: on the inner side of
    /// each of its four edges taken in that order.
    /// </summary>
    public static bool IsPointInRectangle(XYZ bl, XYZ br, XYZ tr, XYZ tl, XYZ p)
    {
        XYZ[] corners = { bl, br, tr, tl };
        int sign = 0;
        for (int i = 0; i < 4; i++)
        {
            XYZ a = corners[i], b = corners[(i + 1) % 4];
            // Z-component of the cross product of the edge direction and the vector to p: its sign
            // says which side of the edge line p lies on.
            double cross = (b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X);
            // A near-zero cross puts p on that edge's line, so the edge sets no side; this is how
            // points on an edge count as inside.
            if (Math.Abs(cross) < 1e-9)
                continue;
            int side = cross > 0 ? 1 : -1;
            // The first edge with a side sets the sign, so either winding of the corners works.
            // Example: square (0,0),(1,0),(1,1),(0,1) and p (2,0.5) give +0.5 on the first edge
            // and -1 on the second, so the result is false.
            if (sign != 0 && side != sign)
                return false;
            sign = side;
        }
        return true;
    }
}

}
