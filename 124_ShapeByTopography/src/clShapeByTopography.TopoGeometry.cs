/*
 * Helpers that turn topography geometry into usable data and drape points and curves onto it. A
 * mesh is split into triangles and topolines through the progress form. The outline edges of a
 * solid's lowest horizontal face are gathered as curves and sampled points. A point's ground
 * height is found by looking up candidate triangles in an R-tree, then testing their edges and
 * their planes. The remaining members filter lines by a box, extend curves, project onto planes
 * and remove repeated points, all without shared state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using prjShapeProgress;
using ShapeByTopography.Entitites.CurveIntersectorNS;
using View = Autodesk.Revit.DB.View;
using Wall = Autodesk.Revit.DB.Wall;

namespace ShapeByTopography;

public partial class clShapeByTopography : IExternalCommand, IExternalCommandAvailability
{
    /// <summary>
    /// Runs TriangleTopolineLinqInit on every triangle of the mesh and appends the non-null
    /// results' triangles and topolines to the two ref lists, which already hold earlier meshes'
    /// data. prbRead is reset to this mesh's triangle count and filled at the end, while prbTopo
    /// advances by one per mesh.
    /// </summary>
    public object MeshTopolineLinqInit(Mesh loMeshi, double MinX, double MaxX, double MinY, double MaxY,
        frmProgress frm, ref List<clTriangle> lstMeshTriangle, ref List<Line> Topolines)
    {
        object result = default;
        frm.prbRead.Minimum = 0;
        frm.prbRead.Maximum = loMeshi.NumTriangles;
        frm.prbRead.Value = 0;

        // The query is lazy; nothing is computed until ToList on the next line, so the
        // per-triangle calls run in that one pass.
        var qq = from i in Enumerable.Range(0, loMeshi.NumTriangles)
            select TriangleTopolineLinqInit(loMeshi.get_Triangle(i), MinX, MaxX, MinY, MaxY, frm);

        // Triangles that lie outside the box come back null from TriangleTopolineLinqInit and are
        // dropped here, so the SelectMany calls below never see null.
        var mts = qq.Where(a => !Information.IsNothing(a)).ToList();

        lstMeshTriangle.AddRange(mts.SelectMany(a => a.lstMeshTriangle).ToList());

        Topolines.AddRange(mts.SelectMany(a => a.Topolines).ToList());

        frm.prbTopo.Value += 1;

        Application.DoEvents();


        frm.prbRead.Value = frm.prbRead.Maximum;
        Application.DoEvents();

        // The returned object is always null; callers get the output only through lstMeshTriangle
        // and Topolines.
        return result;
    }

    /// <summary>
    /// Rejects a segment only when both ends lie beyond the same side of the box. For MinX = 0,
    /// ends at X = -5 and X = -2 give false, while X = -5 and X = 5 pass that test, so a crossing
    /// segment is kept. Passing one point twice turns this into a point-in-box test.
    /// </summary>
    public static bool InBox2(XYZ p0, XYZ p1, double MinX, double MaxX, double MinY, double MaxY)
    {
        bool result;
        if (p0.X < MinX & p1.X < MinX)
            result = false;
        else if (p0.X > MaxX & p1.X > MaxX)
            result = false;
        else if (p0.Y < MinY & p1.Y < MinY)
            result = false;
        else if (p0.Y > MaxY & p1.Y > MaxY)
            result = false;
        else
            result = true;
        return result;
    }

    //Функция распознания горизонтальной грани и списка точек
    //true если успешно
    private bool CollectFaceEdgesTessellated(ref List<XYZ> a, Solid f, ref List<Curve> p, int q, bool v)
    {
        // Keeps the horizontal planar face with the smallest Origin.Z, the underside of the solid;
        // other faces are ignored.
        PlanarFace pf1 = null;
        foreach (Face face in f.Faces)
        {
            if (face is PlanarFace pf && IsHorizontal(pf))
                if (pf1 == null || pf.Origin.Z < pf1.Origin.Z)
                    pf1 = pf;
        }

        if (pf1 != null)
        {
            var eal = pf1.EdgeLoops;
            foreach (EdgeArray ea in eal)
            foreach (Edge e in ea)
            {
                // Each edge curve goes to p unchanged, in edge-loop order, alongside its sampled
                // points in a.
                p.Add(e.AsCurve());
                var qq = new List<XYZ>();
                if (!v)
                {
                    // The cast needs the runtime type of Tessellate's result to be List<XYZ>,
                    // otherwise it throws.
                    qq = SamplePoints((List<XYZ>)e.Tessellate(), q);
                }
                else
                {
                    var crv = e.AsCurve();
                    qq.Add(crv.Tessellate()[0]);
                    if (crv.GetType() == typeof(Arc))
                        qq.Add(crv.Tessellate()[(int)Math.Round(crv.Tessellate().Count / 2d)]);
                    qq.Add(crv.Tessellate()[crv.Tessellate().Count - 1]);
                }

                a.AddRange(qq);
            }
        }

        // A false result means a and p were left untouched.
        return pf1 != null;
    }

    private bool CollectFaceEdgesWithCurves(ref List<XYZ> a, Solid f, ref List<Curve> p, int q, bool v, bool @as)
    {
        PlanarFace pf1 = null;
        foreach (Face face in f.Faces)
        {
            if (face is PlanarFace pf && IsHorizontal(pf))
                if (pf1 == null || pf.Origin.Z < pf1.Origin.Z)
                    pf1 = pf;
        }

        if (pf1 != null)
        {
            var eal = pf1.EdgeLoops;
            foreach (EdgeArray ea in eal)
            foreach (Edge e in ea)
            {
                var crv = e.AsCurve();
                // An ellipse whose radii differ by less than 0.00001 is rebuilt as an arc through
                // its ends and its second-to-last tessellation point.
                if (e.AsCurve().NiC().isEllipse())
                {
                    var el = e.AsCurve().NiC().ToEllipse();
                    if (Math.Abs(el.RadiusX - el.RadiusY) < 0.00001)
                    {
                        crv = Arc.Create(((Curve)el).NiC().StartPoint(), ((Curve)el).NiC().EndPoint(),
                            ((Curve)el).Tessellate()[((Curve)el).Tessellate().Count-2]);
                    }
                }

                p.Add(crv);
                // With v true only the ends and, for curved edges, one middle tessellation point
                // are kept; with v false the tessellation is thinned by q.
                if (@as)
                {
                    var qq = new List<XYZ>();
                    if (!v)
                    {
                        qq = SamplePoints((List<XYZ>)crv.Tessellate(), q);
                    }
                    else
                    {
                        qq.Add(crv.Tessellate()[0]);
                        var c = crv.NiC();
                        if (c.isArc() | c.isHermiteSpline() | c.isEllipse())
                            qq.Add(crv.Tessellate()[(int)Math.Round(crv.Tessellate().Count / 2d)]);
                        qq.Add(crv.Tessellate()[crv.Tessellate().Count - 1]);
                    }

                    a.AddRange(qq);
                }
            }
        }

        return pf1 != null;
    }

    /// <summary>
    /// Rebuilds the curve's kind between p0 and p1: a line becomes a straight iCurve and an arc
    /// becomes one through p0, p1 and the old second tessellation point. A Hermite spline keeps its
    /// control points and gains p1 as a new last point, so p0 is not used for it. Any other kind is
    /// returned as given.
    /// </summary>
    public iCurve ProlongCurve(XYZ p0, XYZ p1, iCurve iCrv)
    {
        iCurve result = iCrv;
        if (iCrv.isLine()) result = new iCurve(p0, p1);

        if (iCrv.isArc()) result = Arc.Create(p0, p1, iCrv.Tessellate()[1]).NiC();

        iCrv.isEllipse();
        // A Hermite spline is rebuilt from its control points with p1 added at the end.
        if (iCrv.isHermiteSpline())
        {
            var pts = new List<XYZ>(((HermiteSpline)iCrv.C).ControlPoints);
            pts.Add(p1);
            result = HermiteSpline.Create(pts, false).NiC();
        }

        return result;
    }

    /// <summary>
    /// Keeps the first point, every divider-th point starting at index 1, and the last point. For
    /// 10 points and a divider of 3 the kept indices are 0, 1, 4, 7 and 9. The divider must be at
    /// least 1 for the loop to advance, a one-point list yields that point twice, and an empty list
    /// throws.
    /// </summary>
    public List<XYZ> SamplePoints(List<XYZ> points, int divider)
    {
        var qq = new List<XYZ>();
        qq.Add(points[0]);
        for (int i = 1, loopTo = points.Count - 2; i <= loopTo; i += divider)
            qq.Add(points[i]);
        qq.Add(points[points.Count - 1]);
        return qq;
    }

    /// <summary>
    /// Line.CreateBound throws when the ends are too close together; that exception is swallowed,
    /// so such segments are silently left out.
    /// </summary>
    public void AddTopoLines(XYZ p1, XYZ p2, ref List<Line> topolines)
    {
        try
        {
            topolines.Add(Line.CreateBound(p1, p2));
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            ProjectData.ClearProjectError();
        }
    }

    // distance from point to plane
    /// <summary>
    /// расстояние от точки до плоскости
    /// </summary>
    /// <param name="p"></param>
    /// <param name="pln"></param>
    /// <returns></returns>
    public double SignedDistanceTo(XYZ p, Plane pln)
    {
        // Positive on the side the normal points to. With origin (0,0,0), normal (0,0,1) and p =
        // (3,4,5) the result is 5, and ProjectOnto then gives (3,4,0).
        var v = p - pln.Origin;
        return pln.Normal.DotProduct(v);
    }

    /// <summary>
    /// Точка проекции точки на плоскость
    /// </summary>
    /// <param name="p"></param>
    /// <param name="pln"></param>
    /// <returns></returns>
    // point projection onto plane
    public XYZ ProjectOnto(XYZ p, Plane pln)
    {
        var d = SignedDistanceTo(p, pln);
        return p - d * pln.Normal;
    }

    /// <summary>
    /// Получить точку пересечения вертикали, unbound, через заданную точку
    /// с поверхностью топографии
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="point"></param>
    /// <param name="Dir"></param>
    /// <param name="isExistEarth"></param>
    /// <param name="isOtherApplicationExecute"></param>
    /// <param name="trianglesTree"></param>
    public static XYZ GetPointOnTopoSurface(Document doc, XYZ point, int Dir,
        ref bool isExistEarth, bool isOtherApplicationExecute, RTree.RTree<clTriangle> trianglesTree, View WorkView)
    {
        // The R-tree query uses a rectangle from RtreeManager.GetRectangle around the point
        // flattened to Z = 0 with size 1e-3, so only triangles whose stored rectangles touch it
        // are tested.
        var ssw = new RTree.Rectangle();
        var rtreeman = new RtreeManager();
        ssw = rtreeman.GetRectangle(GeometryHelpers.SetZ(point, 0), 1e-3);
        var rr = trianglesTree.Intersects(ssw);
        List<clTriangle> qq;
        qq = rr.ToList();
        // When isOtherApplicationExecute is false no search is made: the input point comes back
        // unchanged and isExistEarth is false.
        if (isOtherApplicationExecute)
        {
            {
                var withBlock2 = qq;
                int ii = 0;
                checked
                {
                    var loopTo1 = withBlock2.Count - 1;
                    for (ii = 0; ii <= loopTo1; ii++)
                    {
                        {
                            var withBlock3 = withBlock2[ii].lstiCurve;
                            int j = 0;
                            var loopTo2 = withBlock3.Count - 1;
                            for (j = 0; j <= loopTo2; j++)
                            {
                                var cr = withBlock3[j].NiC();
                                iCurve iCrv;
                                try
                                {
                                    var sp = new XYZ(cr.GetEndPoint(0).X, cr.GetEndPoint(0).Y, 0);
                                    var ep = new XYZ(cr.GetEndPoint(1).X, cr.GetEndPoint(1).Y, 0);
                                    // Edges whose ends lie within 0.1 in plan are skipped, because
                                    // a vertical line cannot be placed along them; edges whose
                                    // conversion throws are skipped too.
                                    if (sp.DistanceTo(ep)<1e-1)
                                        continue;
                                    iCrv = cr.iCurveUp();
                                }
                                catch (Exception ex2)
                                {
                                    ProjectData.SetProjectError(ex2);
                                    ProjectData.ClearProjectError();
                                    continue;
                                }

                                var projectOnto = GeometryHelpers.ProjectToXY(point);
                                var intres = iCrv.C.Project(projectOnto);
                                // An edge counts as hit when the flattened point lies on it or
                                // projects onto it within 0.1. The height is then read by crossing
                                // a vertical unbound line at the projected position with the edge
                                // itself, and the first crossing point is returned.
                                if (iCrv.IsBelong(projectOnto) ||
                                    !Information.IsNothing(intres) && intres.Distance < 0.1)
                                {
                                    if (!Information.IsNothing(intres))
                                    {
                                        var lstP = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(
                                            Line.CreateUnbound(intres.XYZPoint, CurveExtensions.NewXYZ(0d, 0d, 1d)), cr.C);
                                        var ip = lstP.FirstOrDefault();
                                        if (ip != null)
                                        {
                                            isExistEarth = true;
                                            return ip;
                                        }
                                    }
                                }
                            }
                        }

                        // If no edge was hit, the triangle is tested as a region: a horizontal
                        // segment runs from the point to 1000 units past the triangle's largest
                        // start X, and the edges it crosses are counted. An odd count means the
                        // point is inside; for example, an inside point crosses one edge and an
                        // outside point zero or two.
                        var cnt = 0;
                        try
                        {
                            var c1 = withBlock2[ii].lstiCurve[0].NiC().iCurveUp();
                            var c2 = withBlock2[ii].lstiCurve[1].NiC().iCurveUp();
                            var c3 = withBlock2[ii].lstiCurve[2].NiC().iCurveUp();
                            var minX = withBlock2[ii].lstiCurve.Min(a => a.NiC().StartPoint().X);
                            var maxX = withBlock2[ii].lstiCurve.Max(a => a.NiC().StartPoint().X);
                            var minY = withBlock2[ii].lstiCurve.Min(a => a.NiC().StartPoint().Y);
                            var maxY = withBlock2[ii].lstiCurve.Max(a => a.NiC().StartPoint().Y);

                            // This continue, and the one in the catch below, moves on to the next
                            // triangle, not the next edge.
                            if (!InBox2(point, point, minX, maxX, minY, maxY))
                                continue;
                            var maxXPt = c1.StartPoint().X;
                            maxXPt = Math.Max(maxXPt, c2.StartPoint().X);
                            maxXPt = Math.Max(maxXPt, c3.StartPoint().X);
                            maxXPt += 1000;
                            var l = new iCurve(GeometryHelpers.ProjectToXY(point), CurveExtensions.NewXYZ(maxXPt, point.Y, 0d));
                            if (l.IsIntersection(c1)) cnt += 1;
                            if (l.IsIntersection(c2)) cnt += 1;
                            if (l.IsIntersection(c3)) cnt += 1;
                        }
                        catch (Exception ex)
                        {
                            ProjectData.SetProjectError(ex);
                            ProjectData.ClearProjectError();
                            continue;
                        }

                        if (cnt % 2 == 1)
                        {
                            var pl = Plane.CreateByThreePoints(withBlock2[ii].lstiCurve[0].GetEndPoint(0),
                                withBlock2[ii].lstiCurve[1].GetEndPoint(0), withBlock2[ii].lstiCurve[2].GetEndPoint(0));
                            var c1 = withBlock2[ii].lstiCurve[0].NiC();
                            var c2 = withBlock2[ii].lstiCurve[1].NiC();
                            var c3 = withBlock2[ii].lstiCurve[2].NiC();
                            var minZ = c1.StartPoint().Z;
                            minZ = Math.Min(minZ, c2.StartPoint().Z);
                            minZ = Math.Min(minZ, c3.StartPoint().Z);
                            // The vertical segment spans the triangle's Z range padded by
                            // _maxNormalToleranceGrad at both ends, so it reaches the plane
                            // through the three start points even on steep triangles.
                            minZ = minZ - _maxNormalToleranceGrad;
                            var maxZ = c1.StartPoint().Z;
                            maxZ = Math.Max(maxZ, c2.StartPoint().Z);
                            maxZ = Math.Max(maxZ, c3.StartPoint().Z);
                            maxZ = maxZ + _maxNormalToleranceGrad;
                            var l = new iCurve(CurveExtensions.NewXYZ(point.X, point.Y, minZ), CurveExtensions.NewXYZ(point.X, point.Y, maxZ));
                            var newPoint = l.IntersectPlane(pl);

                            isExistEarth = true;
                            return newPoint;
                        }
                    }
                }

                // Reached when no candidate triangle produced a height; the caller receives the
                // original point and isExistEarth false.
                isExistEarth = false;
                return point;
            }
        }

        isExistEarth = false;
        return point;
    }

    /// <summary>
    /// Возвращает список линий, вхдяших в бокс
    /// </summary>
    /// <param name="lst">Список линий</param>
    /// <param name="MinX">minX</param>
    /// <param name="MaxX">MaxX</param>
    /// <param name="MinY">MinY</param>
    /// <param name="MaxY">MaxY</param>
    /// <returns></returns>
    public List<Line> InBoxListOfLine(List<Line> lst, double MinX, double MaxX, double MinY, double MaxY)
    {
        // A line is kept unless both its ends lie beyond the same side of the box, so lines
        // crossing the box stay even when neither end is inside.
        var lns= from l in lst.Where(a => InBox2(a.GetEndPoint(0), a.GetEndPoint(1), MinX, MaxX, MinY, MaxY)) select l;
        return lns.ToList();
    }

    /// <summary>
    /// Возвращает true, если в списке линий существует линия, проходящая через 2 точки
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="p1"></param>
    /// <param name="lns"></param>
    /// <returns></returns>
    public bool IsTwoPointsInListLine(XYZ p0, XYZ p1, List<Line> lns)
    {
        const double prec = 0.001;

        // Both ends must each match p0 or p1 within 0.001, in either direction, so a line from p1
        // to p0 also counts.
        var lines = from l in lns.Where(a =>
                            a.GetEndPoint(0).IsAlmostEqualTo(p0, prec) | a.GetEndPoint(0).IsAlmostEqualTo(p1, prec))
                        .Where(a => a.GetEndPoint(1).IsAlmostEqualTo(p0, prec) |
                                    a.GetEndPoint(1).IsAlmostEqualTo(p1, prec))
                    select l;

        return lines.Any() ? true : false;
    }


    /// <summary>
    /// Finds where the line lies above or below the point, falling back step by step and returning
    /// the input point when nothing fits or an exception occurs.
    /// </summary>
    public XYZ FindZForLine(Line line, XYZ point)
    {
        try
        {
            var ls = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(
                Line.CreateUnbound(point, new XYZ(0, 0, -1)), line);
            // A downward unbound line through the point is crossed with the line; if it hits, that
            // crossing point is the answer.
            if (ls.Any())
                return ls.FirstOrDefault();

            var l = new iCurve(line);
            var sdist = new XYZ(l.StartPoint().X, l.StartPoint().Y, 0).DistanceTo(
                new XYZ(l.EndPoint().X, l.EndPoint().Y, 0));
            // A line shorter than 0.1 in plan is almost vertical, so no single height can be read
            // from it.
            if (sdist < 0.1) return point;

            var r = new iCurve(line).C.Project(GeometryHelpers.ProjectToXY(point));
            // Within 0.5 in plan, the result is the closest point on the line in 3D to the
            // original point, not a point straight below it.
            if (!Information.IsNothing(r))
                if (r.Distance < 0.5)
                    return line.Project(point).XYZPoint;

            return point;
        }
        catch (Exception ex)
        {
            ProjectData.SetProjectError(ex);
            var a = ex;
            a.Message.ToString();
            ProjectData.ClearProjectError();
            return point;
        }
    }

    public void DelIdenticalPoints(ref List<XYZ> ip)
    {
        checked
        {
            // Walks backwards from the second-to-last item so a removal never shifts items not yet
            // visited. Only neighbours are compared: [A, A', B] with A equal to A' in 2D becomes
            // [A', B]. Lists with fewer than two items are left as they are.
            for (var i = ip.Count - 2; i >= 0; i += -1)
            {
                if (GeometryHelpers.AreEqualIn2D(ip[i + 1], ip[i], 3)) ip.RemoveAt(i);
            }
        }
    }
}
