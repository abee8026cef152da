using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Microsoft.VisualBasic;

static partial class GeometryHelpers
{
    public static string DescribeCurve(Curve c)
    {
        return "Start_X=" + c.GetEndPoint(0).X.ToString() + "::Start_Y=" + c.GetEndPoint(0).Y.ToString()
          + "::Start_X=" + c.GetEndPoint(0).Z.ToString() + "::End_X=" + c.GetEndPoint(1).X.ToString()
          + "::End_Y=" + c.GetEndPoint(1).Y.ToString() + "::End_Z=" + c.GetEndPoint(1).Z.ToString() +
          "::Curve_Type=" + c.GetType().ToString();
    }

    public static XYZ ProjectToXY(XYZ u)
    {
        return new XYZ(u.X, u.Y, 0);
    }
    public static void DrawCurveOnXYPlane(Document doc, Curve curve)
    {
        var plane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), curve.GetEndPoint(0));
        var sketchPlane = SketchPlane.Create(doc, plane);
        doc.Create.NewModelCurve(curve, sketchPlane);
    }

    public static void DrawCurveOnYZPlane(Document doc, Curve curve)
    {
        var plane = Plane.CreateByNormalAndOrigin(new XYZ(1, 0, 0), curve.GetEndPoint(0));
        var sketchPlane = SketchPlane.Create(doc, plane);
        doc.Create.NewModelCurve(curve, sketchPlane);
    }
    public static Curve BuildFlatCurve(Curve c, double level, string logPath)
    {
        Curve rc;
        try
        {
            // if curve is ellipse, spline no matter which type leave it and just select it
            if (CurveExtensions.NiC(c).isHermiteSpline() || CurveExtensions.NiC(c).isEllipse()) return CurveExtensions.NiC(c).iCurveUp(0, "").C;

            // curve is at least once tessellated so I don't have to check what it is
            // if the curve is cyclic then first three points are sure 
            // not on one line so I can procced creation of the arc 
            if (c.IsCyclic)
            {
                // Tessellation points 0, 1 and last give start, a point on the curve and end for
                // Arc.Create; all three move to Z=level, so the result is flat.
                XYZ pMid = new XYZ(c.Tessellate()[1].X, c.Tessellate()[1].Y, level);
                XYZ pStart = new XYZ(c.Tessellate()[0].X, c.Tessellate()[0].Y, level);
                XYZ pFinish = new XYZ(c.Tessellate()[c.Tessellate().Count - 1].X, c.Tessellate()[c.Tessellate().Count - 1].Y, level);
                rc = Arc.Create(pStart, pFinish, pMid);
            }
            else
            {
                XYZ pStart = new XYZ(c.Tessellate()[0].X, c.Tessellate()[0].Y, level);
                XYZ pFinish = new XYZ(c.Tessellate()[c.Tessellate().Count - 1].X, c.Tessellate()[c.Tessellate().Count - 1].Y, level);
                // Every other open curve becomes one straight chord from its first to its last
                // tessellation point, dropping any bulge.
                rc = Line.CreateBound(pStart, pFinish);
            }
            return rc;
        }
        catch (Exception ex)
        {
            // Any failure, such as points too close for Arc.Create or Line.CreateBound, gives
            // null, so callers must check the result.
            return null;
        }
    }
    public static bool AreEqualIn2D(XYZ a, XYZ b, int accurancy)
    {
        // Non-short-circuit & evaluates every rounding. Rounding can split values that differ by
        // very little: with 2 digits, 1.004 and 1.006 give 1.00 and 1.01, so they are not equal.
        return ((Math.Round(a.X, accurancy) == Math.Round(b.X, accurancy))
            & (Math.Round(a.Y, accurancy) == Math.Round(b.Y, accurancy)));
    }
    public static bool AreEqualIn3D(XYZ a, XYZ b, int accurancy)
    {
        return ((Math.Round(a.X, accurancy) == Math.Round(b.X, accurancy))
            & (Math.Round(a.Y, accurancy) == Math.Round(b.Y, accurancy))
            & (Math.Round(a.Z, accurancy) == Math.Round(b.Z, accurancy)));
    }
    /// <summary>
    /// True when the lines share both endpoints in either direction; a line matches its own
    /// reverse.
    /// </summary>
    public static bool AreLinesEquivalent(Line a, Line b, int acc)
    {
        if (AreEqualIn3D(a.GetEndPoint(0), b.GetEndPoint(0), acc) & AreEqualIn3D(a.GetEndPoint(1), b.GetEndPoint(1), acc)) return true;
        if (AreEqualIn3D(a.GetEndPoint(1), b.GetEndPoint(0), acc) & AreEqualIn3D(a.GetEndPoint(0), b.GetEndPoint(1), acc)) return true;
        return false;
    }
    public static double RadiansToDegrees(double angle)
    {
        return (180 * angle) / Math.PI;
    }
    public static double DegreesToRadians(double angle)
    {
        return (angle * Math.PI) / 180;
    }
    public static List<XYZ> ExpandArcsToLines(List<XYZ> pts)
    {
        // After each removal both indices restart from the end, so the scan is quadratic per
        // removal; the later of two equal points (10 decimals) is dropped and the earlier one
        // kept. The list is changed in place and returned.
        for (int i = pts.Count - 1; i >= 0; i--)
        {
            for (int j = pts.Count - 1; j >= 0; j--)
            {
                if (i != j) if (AreEqualIn3D(pts[i], pts[j], 10)) { pts.RemoveAt(j); j = pts.Count - 1; i = pts.Count; break; }
            }
        }
        return pts;
    }
    /// <summary>
    /// creates line with start at x y and other point has same x and y but elevation is added to parameter. 
    /// It's like pillar in the elevation that is lift up separate X and y plane.
    /// </summary>
    public static Line CreateVerticalLine(XYZ p, double elevation)
    {
        XYZ pNew = new XYZ(p.X, p.Y, p.Z + elevation);
        return Line.CreateBound(p, pNew);
    }
    public static bool IsPointOnLine(XYZ point, Line line)
    {
        bool result = false;
        XYZ p1 = line.GetEndPoint(0);
        XYZ p2 = line.GetEndPoint(1);
        // Compares the parametric ratios along X and Y only; a line parallel to an axis, whose
        // ratio would divide by zero, is compared by that coordinate instead. Points beyond the
        // endpoints can still return true.
        if (p2.X == p1.X) return Math.Abs(point.X - p1.X) < 1e-5;
        if (p2.Y == p1.Y) return Math.Abs(point.Y - p1.Y) < 1e-5;
        if ((Math.Round((point.X - p1.X) / (p2.X - p1.X), 5)) == (Math.Round((point.Y - p1.Y) / (p2.Y - p1.Y), 5))) result = true;
        return result;
    }
    public static bool IsPointInBox(XYZ t, double minX, double maxX, double minY, double maxY)
    {
        if (t.X < minX || t.X > maxX || t.Y < minY || t.Y > maxY)
            return false;
        else
            return true;
    }
    public static XYZ FindIntersectionWithLine(XYZ p, Line l)
    {
        XYZ k = new XYZ(0, 0, 1);
        // Intersects a vertical unbound line through p with l; gives null when nothing is hit.
        return ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(Line.CreateUnbound(p, k), l).FirstOrDefault();
    }
    public static List<Curve> ExpandArcsToLines(List<Curve> curves)
    {
        List<Curve> r = new List<Curve>();
        for (int i = 0; i <= curves.Count - 1; i++)
        {
            if (CurveExtensions.NiC(curves[i]).isArc())
            {
                // Each arc becomes a chain of chords between consecutive tessellation points, so
                // the chain leaves the true arc between those points.
                List<XYZ> a = (List<XYZ>)curves[i].Tessellate();
                for (int j = 0; j <= a.Count - 2; j++)
                {
                    r.Add(Line.CreateBound(a[j], a[j + 1]));
                }
            }
            else
            {
                r.Add(curves[i]);
            }
        }
        return r;
    }
    /// <summary>
    /// Ordering rule: for each curve in B, its points from C are appended together and sorted by
    /// distance from the curve start, so the output runs curve by curve in the order of B.
    /// </summary>
    public static List<XYZ> ComputeTopoPoints(Document d, List<Curve> B, List<XYZ> C, List<ShapeByTopography.clTriangle> triangles, View vs, double extremeResult)
    {
        // vypocitaj tie body co su na zaklade zakrivenia obluka ktore lezia a ktore nepatria vypocitaj vzdialenost medzi nimi a pozri ci su roznaka moc velka

        // Create R-Tree for surface that is in finite state
        List<XYZ> createdPoints = new List<XYZ>();

        List<XYZ> allPoints = new List<XYZ>();
        allPoints.AddRange(C);


        // Keys are the points flattened to Z=0; two inputs with the same X and Y make ToDictionary
        // throw, so C must not hold two points stacked at one plan position.
        Dictionary<XYZ, XYZ> d1 = allPoints.ToDictionary(zz => ProjectToXY(zz), zz => zz).ToDictionary(t => t.Key, t => t.Value);
        List<XYZ> formatedPoints = d1.Select(t => t.Key).ToList();
        ShapeByTopography.RtreeManager rtr = new ShapeByTopography.RtreeManager();
        RTree.RTree<XYZ> rtree = rtr.CreateRTreeFromPoints(formatedPoints, 0.001);
        RTree.RTree<ShapeByTopography.clTriangle> rtreeT = rtr.CreateFlatRTreeFromTriangles(triangles, 0.001);

        for (int i = 0; i <= B.Count - 1; i++)
        {
            // prepare P where should be all Points from this curve
            List<XYZ> P = new List<XYZ>();

            iCurve curveIteration = new iCurve(B[i], null);
            try
            {
                curveIteration = curveIteration.iCurveUp(0, "");
            }
            catch (Exception ec)
            {
                continue;
            }

            // create rectangle for search in r tree with selected id
            var rect = rtr.GetRectangle(curveIteration.C, 0.001);
            List<XYZ> targetPoints = rtree.Intersects(rect);

            // select points from curve iteration which are not far from curve
            for (int j = targetPoints.Count - 1; j >= 0; j--)
            {
                if (curveIteration.C.Distance(targetPoints[j]) < 0.001)
                {
                    // The R-tree holds only the flattened keys, so the lookup through d1 returns
                    // the point with its original elevation.
                    P.Add(d1[targetPoints[j]]);
                }
            }

            // sort points by distance
            iCurve B2 = CurveExtensions.NiC(B[i]);
            P = P.OrderBy(t => DistanceAlongCurve(B2, t)).ToList<XYZ>();

            // now from the inside points DXYZ and staring from the end are deleted
            /// points which are in the certain extended radius indicates that something is wrong in unprecise point and deletess it
            if (P.Count > 2)
                for (int k = P.Count - 1; k >= 2; k += -1)
                {
                    bool err = false;
                    err = false;
                    XYZ a = ShapeByTopography.clShapeByTopography.GetPointOnTopoSurface(d, P[k], 1, ref err, true, rtreeT, vs);
                    err = false;
                    XYZ b = ShapeByTopography.clShapeByTopography.GetPointOnTopoSurface(d, P[k - 1], 1, ref err, true, rtreeT, vs);
                    err = false;
                    XYZ c = ShapeByTopography.clShapeByTopography.GetPointOnTopoSurface(d, P[k - 2], 1, ref err, true, rtreeT, vs);

                    // find curve radius
                    double radius = 0;
                    if (B2.isArc()) radius = ((Arc)B2.C).Radius;

                    // Arcs with a radius of 84400 or more skip thinning; every non-arc curve keeps
                    // radius 0 and always passes this test.
                    if (radius < 84400)
                    {
                        iCurve MultiPichls = new iCurve(a, c, B2.C, 0.001);

                        if (MultiPichls.C != null)
                            if (MultiPichls.Distance(b) < extremeResult) P.RemoveAt(k - 1);
                    }
                }

            // Sorted again after the removals so the points of this curve stay in order along it.
            createdPoints.AddRange(P.OrderBy(t => DistanceAlongCurve(B2, t)).ToList<XYZ>());
        }

        return createdPoints;
    }




    /// <summary>
    /// Points from origPointsList are never dropped here: they are removed from the pool or from
    /// the result only when no original point shares their X and Y to 5 decimals.
    /// </summary>
    public static List<XYZ> CollectSplitPoints(List<Curve> B, List<XYZ> origPointsList, List<XYZ> C)
    {
        // vytvor zoznam vsetkych hodnot ze vstupnych arrayof xyz
        List<XYZ> aggregatedPoints = new List<XYZ>();
        aggregatedPoints.AddRange(origPointsList);
        aggregatedPoints.AddRange(C);

        List<XYZ> resultPointsList = new List<XYZ>();

        int i, j, k;
        double radius;
        for (k = 0; k <= B.Count - 1; k++)
        {
            // vezmi krivku a body na nej a preved je do zoznamu 
            List<XYZ> apOnCurve = new List<XYZ>();
            // Iterates backward so RemoveAt(i) leaves the unvisited indices unchanged; a removed
            // non-original point can then match no later curve, while original points may appear
            // once for every curve they touch.
            for (i = aggregatedPoints.Count - 1; i >= 0; i += -1)
            {
                iCurve curveIteration = new iCurve(B[k], null);
                // bug fix 13.10.2014 try catch
                try
                {
                    curveIteration = curveIteration.iCurveUp(0, string.Empty);
                }
                catch (Exception ext)
                {
                    continue;
                }
                try
                {
                    // Only the point is flattened, so this measures 3D distance and matches only
                    // if the curve itself lies near Z=0; the 0.006 tolerance is looser than the
                    // 0.001 used in ComputeTopoPoints.
                    if (curveIteration.C.Distance(ProjectToXY(aggregatedPoints[i])) < 0.006)
                    {
                        apOnCurve.Add(aggregatedPoints[i]);

                        // nekontrolovat body z originalneho ouputu
                        if (!(ContainsNearPoint(origPointsList, aggregatedPoints[i], 5)))
                        {
                            aggregatedPoints.RemoveAt(i);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // vyrovnaj body na krivke 
            iCurve curveIteration2 = CurveExtensions.NiC(B[k]);
            resultPointsList.AddRange(apOnCurve.OrderBy(t => DistanceAlongCurve(curveIteration2, t)).ToList());
        }
        radius = 0.01;

        // Of two neighbours closer than 0.01 in plan, the non-original one is dropped; if both are
        // original, both stay.
        for (j = resultPointsList.Count - 1; j >= 1; j += -1)
        {
            if (ProjectToXY(resultPointsList[j]).DistanceTo(ProjectToXY(resultPointsList[j - 1])) < radius)
            {
                if (!(ContainsNearPoint(origPointsList, resultPointsList[j], 5)))
                {
                    resultPointsList.RemoveAt(j);
                }
                else if (!(ContainsNearPoint(origPointsList, resultPointsList[j - 1], 5)))
                {
                    resultPointsList.RemoveAt(j - 1);
                }
            }
        }

        // The last pass removes consecutive exact duplicates, such as a shared endpoint listed by
        // two adjacent curves.
        for (i = resultPointsList.Count - 1; i >= 1; i += -1)
        {
            if (AreEqualIn3D(resultPointsList[i], resultPointsList[i - 1], 5))
            {
                resultPointsList.RemoveAt(i);
            }
        }

        return resultPointsList;
    }

    /// <summary>
    /// The precision argument is not used; the comparison always rounds X and Y to 5 decimals and
    /// ignores Z.
    /// </summary>
    public static bool ContainsNearPoint(List<XYZ> a, XYZ b, double precision)
    {
        return a.Where(t => AreEqualIn2D(t, b, 5)).Any();
    }
    public static bool ContainsReference(ReferenceArray a, ElementId t)
    {
        for (int i = a.Size - 1; i >= 0; i += -1)
        {
            if (a[i].ElementId == t)
            {
                return true;
            }
        }
        return false;
    }
    public static string GetLevelName(Document doc, ElementId a)
    {
        // Throws if a does not resolve to an element in doc.
        if (doc.GetElement(a).LevelId.Equals(ElementId.InvalidElementId))
        {
            return "Not Hosted";
        }
        else
        {
            return doc.GetElement(doc.GetElement(a).LevelId).Name;
        }
    }

    /// <summary>
    /// virtuelna dlzka krivky je dlzka o ktoru by sa predlzila ak by bola vzdialenost tym vacsia 
    /// nez ma pociatok a koniec krivky
    /// preto sa testuje vzdialenost od konca krivky a ak je dlhsia ako je krivka tak sa da unexted len nato aby splnila uslovie
    /// zprava viac nez dlzka krivky
    /// </summary>
    public static double DistanceAlongCurve(iCurve ib, XYZ c)
    {
        double vDist = default;
        try
        {
            XYZ start = ProjectToXY(ib.StartPoint());
            XYZ end = ProjectToXY(c);
            if (start.DistanceTo(end) < 0.01) { vDist = 0; return vDist; }
            iCurve cC = new iCurve(start, end, ib.C, 0.001);
            if (Information.IsNothing(cC) || Information.IsNothing(cC.C)) return 0;
            vDist = cC.Length();
        }
        catch (Exception ex)
        {
            ex.Message.ToString();
        }
        return vDist;
    }
    public static double ReadDoubleFromFile(string p)
    {
        double aa = default;
        const bool debug = false;
        if (debug)
        {
            var sr = new System.IO.StreamReader(p);
            string line;
            line = sr.ReadLine();
            sr.Close();
            aa = Convert.ToDouble(line);
        }
        else
        {
            // debug is a constant false, so the file is never read and the result is always -1.
            aa = -1;
        }

        return aa;
    }
    public static void ResetRailingHosts(Document d, List<ElementId> c)
    {
        for (int i = 0, loopTo = c.Count - 1; i <= loopTo; i++)
            (d.GetElement(c[i]) as Railing).HostId = ElementId.InvalidElementId;
    }
    public static void ResetRailingHosts(Document d, List<ShapeByTopography.ClRailItem> r)
    {
        // Restores the host recorded by GetRailItems; call it after the hosts have been cleared
        // and the floors reshaped.
        for (int i = 0, loopTo = r.Count - 1; i <= loopTo; i++)
            (d.GetElement(r[i].Id) as Railing).HostId = r[i].HostId;
    }
    public static List<ShapeByTopography.ClRailItem> GetRailItems(Document d, List<ElementId> patternRail)
    {
        List<ShapeByTopography.ClRailItem> ri = new List<ShapeByTopography.ClRailItem>();
        if (patternRail.Count > 0)
            ri = patternRail.Select(t => new ShapeByTopography.ClRailItem(t, (d.GetElement(t) as Railing).HostId)).ToList();
        return ri;
    }
    public static List<ElementId> GetRailingIdsHostedOn(Document d, ElementId c)
    {
        ElementClassFilter RailingFilter = new ElementClassFilter(typeof(Railing));
        var r = new FilteredElementCollector(d).WherePasses(RailingFilter).WhereElementIsNotElementType().ToList().Cast<Railing>().ToList();
        return r.Where(t => t.HostId == c).ToList().Select(t => t.Id).ToList();
    }
    public static List<ElementId> FilterHostedIds(Document d, List<ElementId> phl)
    {
        // Removes ids whose element no longer resolves in the document.
        return phl.SelectMany(t => GetRailingIdsHostedOn(d, t)).ToList().Where(t => !Information.IsNothing(d.GetElement(t))).ToList();
    }
    public static bool IsShortCurve(Curve c, double d)
    {
        bool aa;
        iCurve cC = CurveExtensions.NiC(c);
        // Measures only the plan distance between the endpoints, so a closed loop or a purely
        // vertical curve counts as short.
        if ((ProjectToXY(cC.StartPoint())).DistanceTo(ProjectToXY(cC.EndPoint())) < d)
        {
            aa = true;
        }
        else
        {
            aa = false;
        }
        return aa;
    }



    public static XYZ SetZ(XYZ p, double level)
    {
        return new XYZ(p.X, p.Y, level);
    }
}
