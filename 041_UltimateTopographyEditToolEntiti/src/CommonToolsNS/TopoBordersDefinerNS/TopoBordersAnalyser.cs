/*
 * Finds the outer edges of a topography surface's triangle mesh and returns them as chains of
 * lines. Each triangle is split into its edges. An edge that lies along an edge of another
 * triangle is interior and is dropped, so only edges that belong to a single triangle remain. The
 * remaining edges are chained end to start into loops through R-tree lookups, gaps between
 * neighbours are closed, and each loop is returned as a list of lines. Lengths are in Revit
 * internal feet, so 1/304.8 is one millimetre.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;
using UltimateTopographyEditTool.Common.Compareres;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;

internal class TopoBordersAnalyser : ITopoBordersAnalyser
{
    /// <summary>
    /// Vertices closer than one millimetre count as one point, so a collapsed triangle yields fewer
    /// edges.
    /// </summary>
    private XYZComparer _xyzComparer = new(1 / 304.8);
    /// <summary>
    /// Fifty-millimetre padding for the R-tree boxes used in the overlap search, so edges that
    /// touch are still returned by the query.
    /// </summary>
    private double _tolerance = 1 / 304.8 * 50;

    public IList<List<Line>> GetBorders(TopographySurface topo)
    {
        var mesh = GetTopoMesh(topo);
        return Create(mesh);
    }

    private Mesh? GetTopoMesh(TopographySurface topo)
    {
        var topoGeometry = topo.get_Geometry(new Options());
        return topoGeometry.FirstOrDefault(x => x is Mesh) as Mesh;
    }

    public IList<List<Line>> Create(Mesh mesh)
    {
        // Collects each triangle's edges, so an interior edge appears twice, once for each
        // triangle that shares it.
        var allCurves = CollectAllCurves(mesh);
        var result = GetCurvesWithoutIntersection(allCurves);

        // Builds the chains, closes their gaps, and keeps only Line items for the typed result.
        var boardCurves = OrderCurves(result.Cast<Curve>().ToList())
            .Select(s => MergeEnds(s).ToList())
            .Select(s => s.Where(x => x is Line).Cast<Line>().ToList())
            .ToList();

        return boardCurves;
    }

    private IList<Line> CollectAllCurves(Mesh mesh)
    {
        var curves = Enumerable.Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .SelectMany(GetBorders)
            .ToList();

        return curves;
    }

    private IEnumerable<Line> GetBorders(MeshTriangle triangle)
    {
        List<Line> lines;
        var points = Enumerable.Range(0, 3).Select(triangle.get_Vertex).ToList();

        // With two equal vertices the loop below yields A→B and B→A. With one distinct vertex,
        // CreateBound throws on the zero-length line and the triangle adds nothing.
        points = points.Distinct(_xyzComparer).ToList();

        lines = new List<Line>();
        for (var i = 0; i < points.Count; i += 1)
        {
            // Wraps the last vertex back to the first so the triangle is closed.
            var nextIndex = i == points.Count - 1 ? 0 : i + 1;
            try
            {
                var createLine = Line.CreateBound(points[i], points[nextIndex]);
                lines.Add(createLine);
            }
            catch (Exception e)
            {
                // ignored
            }
        }

        return lines;
    }

    /// <summary>
    /// Keeps each edge only when no other edge in the input lies along it. For example, A→B from
    /// one triangle is kept at first; B→A from its neighbour matches it, removes it, and is not
    /// added itself.
    /// </summary>
    private IList<Line> GetCurvesWithoutIntersection(IList<Line> lines)
    {
        var rTree = new RTree<Line>();
        var resultLines = new List<Line>();
        foreach (var line in lines)
        {
            var rec = CreateRectagnleFromLine(line);
            var possibleIntersectLines = rTree
                .Intersects(rec)
                .ToList()
                .Where(x => Intersect(x, line))
                .ToList();

            // Removes earlier survivors that this edge overlaps, because a shared edge is
            // interior.
            resultLines = resultLines
                .Except(possibleIntersectLines)
                .ToList();

            var isIntersect = possibleIntersectLines.Any();
            if (isIntersect == false)
                resultLines.Add(line);

            // Every edge goes into the tree, even a dropped one, so a third overlapping copy is
            // still detected.
            rTree.Add(rec, line);
        }

        return resultLines;
    }

    private bool Intersect(Line line, Line line1)
    {
        // With equal lengths, line1 is the reference and line is tested against it.
        var firstLine = line.Length > line1.Length ? line : line1;
        var endLine = new List<Line> { line, line1 }.Except(new List<Line> { firstLine }).First();
        // True when both ends of the shorter line are within one millimetre of the longer one,
        // meaning it lies along that segment.
        return Enumerable.Range(0, 2).Select(endLine.GetEndPoint).ToList().All(x =>
            firstLine.Project(x).XYZPoint.DistanceTo(x) < 1 / 304.8);
    }

    private RTree.Rectangle CreateRectagnleFromLine(Line line)
    {
        var points = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();
        var minX = points.Min(s => s.X) - _tolerance;
        var maxX = points.Max(s => s.X) + _tolerance;

        var minY = points.Min(s => s.Y) - _tolerance;
        var maxY = points.Max(s => s.Y) + _tolerance;

        var minZ = points.Min(s => s.Z) - _tolerance;
        var maxZ = points.Max(s => s.Z) + _tolerance;
        
        // The RTree library takes the x and y bounds first and the z bounds last.
        return new RTree.Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
    }

    /// <summary>
    /// Grows a chain forward from its last end point and backward from its first start point,
    /// reversing a curve when needed so direction stays consistent. When neither end finds a match,
    /// the chain is closed and a new one starts from any unused curve. The input must not be empty,
    /// since First is called on it.
    /// </summary>
    private IList<IList<Curve>> OrderCurves(IList<Curve> iniCurves)
    {
        var result = new List<IList<Curve>>();

        var iCurves = new HashSet<Curve>(iniCurves);
        var curves = new List<Curve>();

        curves.Add(iCurves.First());
        iCurves.Remove(curves.First());
        var rTree = CreateRtreeFromCurves(iniCurves.ToList());
        while (iCurves.Count > 0)
        {
            var point = curves.Last().GetEndPoint(1);
            // The search box and the distance test use 1 foot, far looser than the millimetre used
            // elsewhere.
            var rec = GetRectangleFromPoints(new List<XYZ> { point }, 1);
            var curve = rTree.Intersects(rec).ToList().Where(x => iCurves.Contains(x))
                .FirstOrDefault(x => x.GetEndPoint(0).DistanceTo(point) < 1);
            if (curve != null)
            {
                curves.Add(curve);
                iCurves.Remove(curve);
            }
            else
            {
                // continue other foreward
                curve = rTree.Intersects(rec).ToList().Where(x => iCurves.Contains(x))
                    .FirstOrDefault(x => x.GetEndPoint(1).DistanceTo(point) < 1);
                if (curve != null)
                {
                    curves.Add(curve.CreateReversed());
                    iCurves.Remove(curve);
                }
                else
                {
                    // continue other back
                    point = curves.First().GetEndPoint(0);
                    rec = GetRectangleFromPoints(new List<XYZ> { point }, 1);
                    curve = rTree.Intersects(rec).ToList().Where(x => iCurves.Contains(x))
                        .FirstOrDefault(x => x.GetEndPoint(1).DistanceTo(point) < 1);
                    if (curve != null)
                    {
                        curves.Insert(0, curve);
                        iCurves.Remove(curve);
                    }
                    else
                    {
                        curve = rTree.Intersects(rec).ToList().Where(x => iCurves.Contains(x))
                            .FirstOrDefault(x => x.GetEndPoint(0).DistanceTo(point) < 1);
                        if (curve != null)
                        {
                            curves.Insert(0, curve.CreateReversed());
                            iCurves.Remove(curve);
                        }
                        else
                        {
                            // Neither end can be extended, so this chain is finished.
                            result.Add(curves);

                            var first = iCurves.First();
                            curves = new List<Curve>();
                            curves.Add(first);
                            iCurves.Remove(first);
                        }
                    }
                }
            }
        }

        result.Add(curves);
        return result;
    }

    /// <summary>
    /// Treats the chain as a closed loop. When a curve's end is one millimetre or more from the
    /// next curve's start, the curve is replaced by a line from its own start to that next start.
    /// For example, (0,0)→(1,0) followed by a curve starting at (1,0.5) becomes (0,0)→(1,0.5).
    /// </summary>
    private List<Curve> MergeEnds(IList<Curve> lines)
    {
        var result = new List<Curve>(lines);

        for (var i = 0; i < result.Count; i += 1)
        {
            var curve1 = result[i];
            XYZ end = curve1.GetEndPoint(1);
            // The last curve is compared with the first, which closes the loop.
            var nextIndex = i == result.Count - 1 ? 0 : i + 1;
            XYZ start = result[nextIndex].GetEndPoint(0);
            if (end.DistanceTo(start) < 1 / 304.8)
                continue;

            // The replacement keeps the original start point, so checks on neighbouring indices
            // still see the same start points.
            var midleLine = Line.CreateBound(curve1.GetEndPoint(0), start);
            result[i] = midleLine;
        }

        return result;
    }

    /// <summary>
    /// Indexes every curve, used or not, so that lookups near a point can be filtered against the
    /// set of unused curves.
    /// </summary>
    private RTree<Curve> CreateRtreeFromCurves(List<Curve> curveList, double tolerance = 0.1)
    {
        var rTree = new RTree<Curve>();
        foreach (var curve in curveList)
        {
            var rec = GetRectangleFromCurve(curve, tolerance);
            rTree.Add(rec, curve);
        }

        return rTree;
    }

    private Rectangle GetRectangleFromCurve(Curve curve, double tolerance = 0.1)
    {
        // For a line, Tessellate gives its two end points, so the box is the segment's extent
        // padded on every axis.
        return GetRectangleFromPoints(curve.Tessellate(), tolerance);
    }

    private static Rectangle GetRectangleFromPoints(IList<XYZ> points, double tolerance = 0.1)
    {
        var minX = points.Min(s => s.X) - tolerance;
        var maxX = points.Max(s => s.X) + tolerance;

        var minY = points.Min(s => s.Y) - tolerance;
        var maxY = points.Max(s => s.Y) + tolerance;

        var minZ = points.Min(s => s.Z) - tolerance;
        var maxZ = points.Max(s => s.Z) + tolerance;

        return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
    }
}
