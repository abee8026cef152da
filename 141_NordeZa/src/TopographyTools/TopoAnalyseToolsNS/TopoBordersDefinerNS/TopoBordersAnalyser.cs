/*
 * Finds the boundary loops of a topography surface's mesh. Each triangle is split into edges, and
 * edges lying on another edge (shared by neighbouring triangles) are dropped, so only boundary
 * edges remain. The remaining edges are chained end to end into loops, and gaps within each loop
 * are closed. R-trees speed up the overlap tests and the neighbour search during chaining.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordeZa.InnerToolsNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;

namespace NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoBordersDefinerNS;

internal class TopoBordersAnalyser : ITopoBordersAnalyser
{
    private readonly XYZComparer _xyzComparer = new();
    /// <summary>
    /// Padding on each side of an edge's box, so edges that merely touch still overlap in the
    /// R-tree.
    /// </summary>
    private readonly double _tolerance = 0.001;

    public IList<List<Line>> GetBorders(TopographySurface topo)
    {
        var mesh = GetTopoMesh(topo);

        return Create(mesh);
    }

    private Mesh GetTopoMesh(TopographySurface topo)
    {
        return topo.get_Geometry(new Options()).FirstOrDefault(x => x is Mesh) as Mesh;
    }

    public IList<List<Line>> Create(Mesh mesh)
    {
        var curves = CollectAllCurves(mesh);

        var curvesWithoutIntersection = GetCurvesWithoutIntersection(curves);
        var orderCurvesList = OrderCurves(curvesWithoutIntersection.Cast<Curve>().ToList());
        var joinedList = orderCurvesList.Select(s => MergeEnds(s).ToList()).ToList();
        return joinedList.Select(s => s.Where(x => x is Line).Cast<Line>().ToList()).ToList();
    }

    private IList<Line> CollectAllCurves(Mesh mesh)
    {
        return Enumerable.Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .SelectMany(GetBorders)
            .ToList();
    }

    private IEnumerable<Line> GetBorders(MeshTriangle triangle)
    {
        var pts = Enumerable.Range(0, 3)
            .Select(triangle.get_Vertex)
            .ToList();
        // Duplicate vertices are collapsed first; with two distinct points the loop yields the
        // edge in both directions, and with one the zero-length edge throws and is skipped.
        pts = pts.Distinct(_xyzComparer).ToList();
        var lines = new List<Line>();

        for (var i = 0; i < pts.Count; i++)
            try
            {
                // Wraps the last vertex to the first: edges 0-1, 1-2 and 2-0.
                var endId = i == pts.Count - 1 ? 0 : i + 1;
                var line = Line.CreateBound(pts[i], pts[endId]);
                lines.Add(line);
            }
            catch (Exception)
            {
                // ignored
            }

        return lines;
    }

    /// <summary>
    /// Keeps edges that lie on no other edge. Each line is tested against every earlier line via
    /// the R-tree; any matches are removed from the result and the line is not added. Example: two
    /// triangles share edge A-B; the first copy is kept, the second matches it, and both are gone.
    /// </summary>
    private IList<Line> GetCurvesWithoutIntersection(IList<Line> lines)
    {
        var rect = new RTree<Line>();
        var list = new List<Line>();
        foreach (var line in lines)
        {
            var rectangle = CreateRectagnleFromLine(line);
            var intersectedlines = rect.Intersects(rectangle).ToList()
                .Where(x => Intersect(x, line)).ToList();
            list = list.Except(intersectedlines).ToList();
            if (!intersectedlines.Any()) list.Add(line);

            // Added even when discarded, so a third copy of the edge still finds a match.
            rect.Add(rectangle, line);
        }

        return list;
    }

    /// <summary>
    /// True when the shorter line lies on the longer: both its endpoints must be within 0.00001 of
    /// their projection onto the longer bound line. On equal lengths line1 counts as longer.
    /// </summary>
    private bool Intersect(Line line, Line line1)
    {
        var firstLine = line.Length > line1.Length ? line : line1;
        var secLine = new List<Line> {line, line1}.Except(new List<Line> {firstLine}).First();

        return Enumerable.Range(0, 2)
            .Select(secLine.GetEndPoint)
            .ToList()
            .All(x => firstLine.Project(x).XYZPoint.DistanceTo(x) < 0.00001);
    }

    private Rectangle CreateRectagnleFromLine(Line line)
    {
        var ep = Enumerable.Range(0, 2)
            .Select(line.GetEndPoint)
            .ToList();

        var minX = ep.Min(s => s.X) - _tolerance;
        var maxX = ep.Max(s => s.X) + _tolerance;

        var minY = ep.Min(s => s.Y) - _tolerance;
        var maxY = ep.Max(s => s.Y) + _tolerance;

        var minZ = ep.Min(s => s.Z) - _tolerance;
        var maxZ = ep.Max(s => s.Z) + _tolerance;

        return new Rectangle((float) minX, (float) minY,
            (float) maxX, (float) maxY, (float) minZ, (float) maxZ);
    }

    /// <summary>
    /// Chains curves whose endpoints meet within 0.003. The chain first grows at its tail, taking a
    /// curve that starts there or, reversed, one that ends there, then likewise at its head; when
    /// neither end finds a partner, the chain is stored and a new one starts from any remaining
    /// curve.
    /// </summary>
    private IList<IList<Curve>> OrderCurves(IList<Curve> iniCurves)
    {
        var curvesHashSet = new HashSet<Curve>(iniCurves);
        var lineLists = new List<IList<Curve>>();
        IList<Curve> curves = new List<Curve>();
        // Curve boxes are padded by 0.1, so the tree only returns candidates; the distance checks
        // below decide.
        var rect = CreateRtreeFromCurves(iniCurves.ToList());

        // Input must be non-empty, since First throws on an empty set.
        curves.Add(curvesHashSet.First());
        curvesHashSet.Remove(curves.First());

        while (curvesHashSet.Count > 0)
        {
            var last = curves.Last();
            var point = last.GetEndPoint(1);
            var curvesList =
                rect.Intersects(GetRectangleFromPoints(new List<XYZ> {point}, 0.003)).Where(curvesHashSet.Contains).ToList();
            var nextCurve = curvesList.FirstOrDefault(x => x.GetEndPoint(0).DistanceTo(point) < 0.003);
            if (nextCurve != null)
            {
                curves.Add(nextCurve);
                curvesHashSet.Remove(nextCurve);
                continue;
            }

            nextCurve = curvesList.FirstOrDefault(x => x.GetEndPoint(1).DistanceTo(point) < 0.003);
            if (nextCurve != null)
            {
                curves.Add(nextCurve.CreateReversed());
                curvesHashSet.Remove(nextCurve);
                continue;
            }

            point = curves.First().GetEndPoint(0);
            curvesList =
                rect.Intersects(GetRectangleFromPoints(new List<XYZ> {point}, 0.003)).Where(curvesHashSet.Contains).ToList();
            nextCurve = curvesList.FirstOrDefault(x => x.GetEndPoint(1).DistanceTo(point) < 0.003);
            if (nextCurve != null)
            {
                curves.Insert(0, nextCurve);
                curvesHashSet.Remove(nextCurve);
                continue;
            }

            nextCurve = curvesList.FirstOrDefault(x => x.GetEndPoint(0).DistanceTo(point) < 0.003);
            if (nextCurve != null)
            {
                curves.Insert(0, nextCurve.CreateReversed());
                curvesHashSet.Remove(nextCurve);
                continue;
            }

            lineLists.Add(curves);
            curves = new List<Curve>();
            var newNext = curvesHashSet.First();
            curves.Add(newNext);
            curvesHashSet.Remove(newNext);
        }

        lineLists.Add(curves);
        return lineLists;
    }
    /// <summary>
    /// Treats the chain as closed: when a curve ends more than 0.00001 from the next curve's start
    /// (the last wraps to the first), it becomes a line from its own start to that start. Example:
    /// a line ending at (1,0,0) before one starting at (1.002,0,0) is stretched to end at
    /// (1.002,0,0).
    /// </summary>
    private List<Curve> MergeEnds(IList<Curve> lines)
    {
        var list = new List<Curve>(lines);
        for (var i = 0; i < list.Count; i++)
        {
            var line = list[i];

            var epOfLine = line.GetEndPoint(1);
            
            var endId = i == list.Count - 1 ? 0 : i + 1;
            var spNext = list[endId].GetEndPoint(0);

            if (spNext.DistanceTo(epOfLine) < 0.00001) continue;
            
            var newLine = Line.CreateBound(line.GetEndPoint(0), spNext);
            list[i] = newLine;
        }

        return list;
    }
    private RTree<Curve> CreateRtreeFromCurves(List<Curve> curveList, double tolerance = 0.1)
    {
        var rect = new RTree<Curve>();
        foreach (var curve in curveList)
        {
            var rectangle = GetRectangleFromCurve(curve, tolerance);
            rect.Add(rectangle, curve);
        }

        return rect;
    }


    private Rectangle GetRectangleFromCurve(Curve curve, double tolerance = 0.1)
    {
        var eps = curve.Tessellate();

        return GetRectangleFromPoints(eps, tolerance);
    }

    /// <summary>
    /// Axis-aligned box around the points, padded by tolerance on every side and narrowed to float.
    /// </summary>
    private static Rectangle GetRectangleFromPoints(IList<XYZ> points, double tolerance = 0.1)
    {
        var minX = points.Min(s => s.X) - tolerance;
        var maxX = points.Max(s => s.X) + tolerance;

        var minY = points.Min(s => s.Y) - tolerance;
        var maxY = points.Max(s => s.Y) + tolerance;

        var minZ = points.Min(s => s.Z) - tolerance;
        var maxZ = points.Max(s => s.Z) + tolerance;

        return new Rectangle((float) minX, (float) minY,
            (float) maxX, (float) maxY, (float) minZ, (float) maxZ);
    }
}
