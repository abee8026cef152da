/*
 * Gathers boundary curves from Revit elements and narrows curves by location. ExtractCurves picks
 * a route by element type: host objects give solid edges or top-face edge loops depending on face
 * count, topography meshes give triangle or repaired-mesh edges, and other elements give solid
 * edges from their own and instance geometry. Most results are lazy LINQ sequences that run when
 * the caller enumerates them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

static class CurveExtractor
{
    #region 显示地形路径方法

    /// <summary>
    /// 获得小地形体周边路径的主方法
    /// </summary>
    /// <param name="e"></param>
    /// <param name="bb"></param>
    /// <returns></returns>
    public static IEnumerable<Curve> ExtractCurves(Element e, BoundingBoxXYZ bb)
    {
        // The HostObject test runs first, so an element matching both types takes the host path,
        // with a face limit of 5000.
        if (e is HostObject h) // 由于地形体继承了HostObject
        {
            return ExtractHostCurves(h, bb, 5000);
        }
        else if (e is TopographySurface topo)
        {
            return ExtractTopographyCurves(topo, bb);
        }
        else
        {
            // The fallback passes a null box, so GetEdgesV2 filters by curve length instead of by
            // location.
            return GetEdgesV2(e, null);
        }
    }

    /// <summary>
    /// 获得小地形体周边路径
    /// </summary>
    /// <param name="ts"></param>
    /// <param name="bb"></param>
    /// <param name="maxFaceCount"></param>
    /// <returns></returns>
    public static IEnumerable<Curve> ExtractHostCurves(HostObject ts, BoundingBoxXYZ bb, int maxFaceCount)
    {
        Options asd2 = new Options()
        {
            IncludeNonVisibleObjects = true
        };
        IEnumerable<Solid> solids = ts.get_Geometry(asd2).OfType<Solid>().Cast<Solid>();
        // Faces are totalled over all solids. For example, three solids of 2000 faces give 6000,
        // which meets a limit of 5000 and takes the edge path.
        int xx = solids.Sum(s => s.Faces.Size);
        if (xx >= maxFaceCount)
        {
            //线条太多太复杂,精度差些但是快些
            IEnumerable<Curve> crvs = solids.SelectMany(s => s.Edges.Cast<Edge>().Select(u => u.AsCurve())).Where(u => u != null);
            if (bb != null)
            {
                // A curve is kept when at least one of its XY end points lies in the box.
                crvs = crvs.Where(u => u.GetEndPointsXy().Any(t => bb.IsPointInYXBox(t)));
            }
            return crvs;
        }
        else
        {
            //线条较少,用算法反推,效果较好
            IEnumerable<Curve> crvs = HostObjectUtils.GetTopFaces(ts).Where(u => u != null).Select(u => u.GetRefFace(ts)).Where(u => u != null)
                .SelectMany(u => u.EdgeLoops.Cast<EdgeArray>().SelectMany(a => a.Cast<Edge>())).Select(u => u.AsCurve()).Where(u => u != null);
            // Above, each top-face reference is resolved to its face, and every edge of its edge
            // loops becomes a curve; null references, faces and curves are dropped.
            if (bb != null)
            {
                crvs = crvs.Where(u => u.GetEndPointsXy().Any(t => bb.IsPointInYXBox(t)));
            }
            return crvs;
        }
    }

    /// <summary>
    /// 获得小地形体周边路径
    /// </summary>
    /// <param name="ts"></param>
    /// <param name="bb"></param>
    /// <returns></returns>
    private static IEnumerable<Line> ExtractTopographyCurves(TopographySurface ts, BoundingBoxXYZ bb)
    {
        Options o = new Options() { IncludeNonVisibleObjects = true };
        // Only the first non-null geometry object is examined; if it is not a Mesh, the cast gives
        // null and an empty list is returned.
        Mesh mesh = ts.get_Geometry(o).FirstOrDefault(a => a != null) as Mesh;
        if (mesh == null)
        {
            return new List<Line>();
        }
        // ConcurrentBag accepts adds from the parallel loops below, so the order of the returned
        // lines is not fixed.
        var lines = new ConcurrentBag<Line>();
        //这里面可能有三角网，先尝试转换成dmesh3进行网格修复
        var dmesh = default(g3.DMesh3);
        // Any failure converting to DMesh3 is swallowed and leaves dmesh null, which selects the
        // per-triangle path.
        try
        {
            dmesh = mesh.ToDMesh();
        }
        catch
        {
        }
        if (dmesh == null)
        {
            //无法修复就直接进行迭代
            Parallel.For(0, mesh.NumTriangles, i =>
            {
                var t0 = mesh.get_Triangle(i);
                // Each triangle adds three lines, vertex 0→1, 1→2 and 2→0 via (k + 1) % 3, so an
                // edge shared by two triangles appears twice.
                for (var k = 0; k < 3; k++)
                {
                    var line = Line.CreateBound(t0.get_Vertex(k), t0.get_Vertex((k + 1) % 3));
                    lines.Add(line);
                }
            });
        }
        else
        {
            //可以修复就先修复
            var edgeList = dmesh.Edges();
            // The repaired mesh lists each edge once by its vertex indices a and b, giving one
            // line per edge.
            Parallel.ForEach(edgeList, g =>
            {
                Line line = Line.CreateBound(dmesh.GetVertex(g.a).ToXYZ(), dmesh.GetVertex(g.b).ToXYZ());
                lines.Add(line);
            });
        }
        return lines;
    }

    /// <summary>
    /// 从Element中获得周边曲线，支持Solid及GeometryInstance中的Solid
    /// </summary>
    /// <param name="e">元素</param>
    /// <param name="bb">筛选范围</param>
    /// <returns>周边线条</returns>
    private static IEnumerable<Curve> GetEdgesV2(Element e, BoundingBoxXYZ bb)
    {
        List<Curve> crvs = new List<Curve>();
        // Only solids at the top level and solids directly inside geometry instances are read.
        foreach (var g0 in e.get_Geometry(new Options() { IncludeNonVisibleObjects = true }))
        {
            if (g0 is Solid s)
            {
                crvs.AddRange(s.Edges.Cast<Edge>().Select(u => u.AsCurve()));
            }
            else if (g0 is GeometryInstance ins)
            {
                foreach (var g1 in ins.GetInstanceGeometry())
                {
                    if (g1 is Solid s1)
                    {
                        crvs.AddRange(s1.Edges.Cast<Edge>().Select(u => u.AsCurve()));
                    }
                }
            }
        }
        if (bb != null)
        {
            return crvs.Where(u => bb.IsPointInYXBox(u.GetEndPoint(0)) || bb.IsPointInYXBox(u.GetEndPoint(1)));
        }
        else
        {
            // Without a box, curves whose end points are 0.2 or less apart are dropped.
            return crvs.Where(u => u.GetEndPoint(0).DistanceTo(u.GetEndPoint(1)) > 0.2);
        }
    }

    /// <summary>
    /// 获得r相交的曲线
    /// </summary>
    /// <returns></returns>
    public static IEnumerable<Curve> FilterCurvesNearPoints(List<Projection> rms, IEnumerable<Curve> cs)
    {
        HashSet<Curve> hsc = new HashSet<Curve>();
        // Each curve is indexed by its bounds padded by 0.001. The HashSet keeps a curve once even
        // when both queries return it.
        RTree.RTree<Curve> rt = new RTree.RTree<Curve>();
        foreach (Curve c in cs)
        {
            rt.Add(c.GetCurveBounds(0.001f), c);
        }
        var sjd = rms.Select(u => u.GetJDs());
        var sbds = rms.Select(u => u.GetBoundaries());
        foreach (var pts in new IEnumerable<XYZ>[] { sjd, sbds })
        {
            // One rectangle bounds a whole point set, so a curve is returned if it meets that
            // overall box, even if it is near no single point.
            RTree.Rectangle r = pts.GetElementBounds(0.001f);
            foreach (var c0 in rt.Intersects(r))
            {
                hsc.Add(c0);
            }
        }
        return hsc;
    }

    #endregion
}
