/*
 * Finds the outer boundary loops of a topography surface from its triangle mesh. Each triangle is
 * turned into edge lines. Edges that overlap another edge within a small offset are dropped, so
 * only edges used by a single triangle remain. The surviving edges are chained end to end into
 * loops. An R-tree of padded bounding boxes speeds up both the overlap search and the chaining,
 * and a last pass closes small gaps between consecutive lines in each loop before the loops are
 * returned as lists of lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Autodesk.Revit.DB;

using RTree;

using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class MeshBorderTracer : ITopoBordersAnalyser
{
    /// <summary>
    /// Vertex merge tolerance: triangle corners closer than this count as one point, which is how
    /// degenerate triangles lose edges.
    /// </summary>
    XYZComparer _equalityComparer = new XYZComparer(0.00001);
    /// <summary>
    /// Used both to pad edge bounding boxes and as the distance limit in AdjacentLines, so a line
    /// within this distance of another is always inside the other's box when the tree is queried.
    /// </summary>
    double serchOffset = 0.001;

    public IList<List<Line>> GetBorders(Autodesk.Revit.DB.Architecture.TopographySurface topo)
    {
        var mesh = GetMesh(topo);
        return GetBorderLoops(mesh);
    }
    private Mesh GetMesh(Autodesk.Revit.DB.Architecture.TopographySurface topo)
    {
        // Takes the first Mesh among the geometry objects returned with default Options; if none
        // of them is a Mesh, the result is null.
        return topo.get_Geometry(new Options()).FirstOrDefault(geom => geom is Mesh) as Mesh;
    }

    public IList<List<Line>> GetBorderLoops(Mesh mesh)
    {
        var lines = GetLines(mesh);
        // An interior edge is shared by two triangles and cancels out here, leaving only border
        // edges.
        var exceptLines = RemoveAdjacentLins(lines);
        // The chained loops are gap-corrected, then each curve is cast back to Line; reversed
        // lines and gap-closing replacements are lines too, so the cast holds.
        return GetGroupedLines(exceptLines.Cast<Curve>().ToList())
            .Select(GetModifyEndPointCurves).ToList()
            .Select(curves => curves.Cast<Line>().ToList()).ToList();
    }
    private IList<Line> GetLines(Mesh mesh)
    {
        return Enumerable.Range(0, mesh.NumTriangles)
            .Select(i => mesh.get_Triangle(i))
            .SelectMany(triangle => 
            {
                return GetLines(triangle);
            }).ToList();
    }
    private IEnumerable<Line> GetLines(MeshTriangle triangle)
    {
        var points = Enumerable.Range(0, 3).Select(i => triangle.get_Vertex(i)).ToList();

        // Merged corners shrink the list: three points give edges 0-1, 1-2 and 2-0; two points
        // give the same segment twice, once in each direction; one point gives a single
        // zero-length attempt.
        points = points.Distinct(_equalityComparer).ToList();

        var result = new List<Line>();
        for (int i = 0; i < points.Count; i++)
        {
            var j = i == points.Count - 1 ? 0 : i + 1;
            Line line;
            try
            {
                // CreateBound throws for coincident or too-short endpoints, and the empty catch
                // then drops that edge.
                line = Line.CreateBound(points[i], points[j]);
                result.Add(line);
            }
            catch(Exception)
            {

            }
        }

        return result;
    }
    /// <summary>
    /// Walks the lines in order, keeping an R-tree of every line seen so far. A new line that
    /// overlaps earlier lines removes them from the result and is not added itself, while a line
    /// with no overlap is kept. For example, edge A-B from one triangle is kept, then B-A from its
    /// neighbour removes it and is skipped, so neither survives.
    /// </summary>
    private IList<Line> RemoveAdjacentLins(IList<Line> lines)
    {
        RTree<Line> treeTemp = new RTree<Line>();
        var result = new List<Line>();

        foreach (var line in lines)
        {
            var lineBoundingBox = GetBoundingBox(line);

            var adjacentLines = treeTemp.Intersects(lineBoundingBox)
                .ToList().Where(l => AdjacentLines(l, line)).ToList();

            result = result.Except(adjacentLines).ToList();

            if (!adjacentLines.Any())
            {
                result.Add(line);
            }

            // Every line goes into the tree, even discarded ones, so a third copy of an edge still
            // finds the earlier copies.
            treeTemp.Add(lineBoundingBox, line);
        }

        return result;
    }
    /// <summary>
    /// The longer line is outer, and the test passes when both ends of the shorter line lie within
    /// serchOffset of it. This way a collinear segment contained in another also counts, not only
    /// identical edges. With equal lengths, line2 is taken as outer.
    /// </summary>
    private bool AdjacentLines(Line line1, Line line2)
    {
        Line outerLine = line1.Length > line2.Length ? line1 : line2;
        var innerLine = new List<Line>() { line1, line2 }.Except(new List<Line>() { outerLine }).First();
        return Enumerable.Range(0, 2)
                        .Select(innerLine.GetEndPoint)
                        .All(ip => outerLine.Distance(ip) < serchOffset);
    }
    private Rectangle GetBoundingBox(Line line)
    {
        var points = Enumerable.Range(0, 2).Select(i => line.GetEndPoint(i)).ToList();
        var minX = points.Min(p => p.X) - serchOffset;
        var maxX = points.Max(p => p.X) + serchOffset;
        var minY = points.Min(p => p.Y) - serchOffset;
        var maxY = points.Max(p => p.Y) + serchOffset;
        var minZ = points.Min(p => p.Z) - serchOffset;
        var maxZ = points.Max(p => p.Z) + serchOffset;

        // Rectangle takes min X, min Y, max X, max Y, then min Z and max Z, with coordinates
        // narrowed to float for the R-tree.
        return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
    }
    /// <summary>
    /// Builds chains greedily from an unordered set. It grows the current chain at its tail, then
    /// at its head; when neither end connects, it closes the chain and seeds a new one from any
    /// remaining curve. Curves found the wrong way round are reversed, so each chain runs start to
    /// end.
    /// </summary>
    private IList<IList<Curve>> GetGroupedLines(IList<Curve> curves)
    {
        HashSet<Curve> temp = new HashSet<Curve>(curves);
        IList<Curve> resultItem;

        List<IList<Curve>> result = new List<IList<Curve>>();
        resultItem = new List<Curve>();


        // Curve boxes are padded by 0.1 while point probe boxes use 0.003; the exact match is then
        // decided by IsAlmostEqualTo.
        var tree = GetCurvesTree(curves.ToList(), 0.1);
        // An empty input makes First throw, so at least one curve is required.
        resultItem.Add(temp.First());
        temp.Remove(resultItem.First());

        while (temp.Count > 0)
        {
            Curve foundedLine;

            #region Add the following line to the result list

            var lastResultItem = resultItem.Last();
            var ip = lastResultItem.GetEndPoint(1);
            var bb = GetBoundingBox(new List<XYZ> { ip }, 0.003);
            // Only curves still in temp qualify, so no curve is used in two chains.
            var residual = tree.Intersects(bb).Where(temp.Contains).ToList();
            foundedLine = residual.FirstOrDefault(c => c.GetEndPoint(0).IsAlmostEqualTo(ip));

            if(foundedLine != null)
            {
                resultItem.Add(foundedLine);
                temp.Remove(foundedLine);
                continue;
            }

            foundedLine = residual.FirstOrDefault(c => c.GetEndPoint(1).IsAlmostEqualTo(ip));

            if (foundedLine != null)
            {
                resultItem.Add(foundedLine.CreateReversed());
                temp.Remove(foundedLine);
                continue;
            }

            #endregion

            #region Add the previous line to the result list

            ip = resultItem.First().GetEndPoint(0);
            bb = GetBoundingBox(new List<XYZ> { ip }, 0.003);
            residual = tree.Intersects(bb).Where(temp.Contains).ToList();
            foundedLine = residual.FirstOrDefault(c => c.GetEndPoint(1).IsAlmostEqualTo(ip));

            if (foundedLine != null)
            {
                resultItem.Insert(0, foundedLine);
                temp.Remove(foundedLine);
                continue;
            }

            foundedLine = residual.FirstOrDefault(c => c.GetEndPoint(0).IsAlmostEqualTo(ip));

            if (foundedLine != null)
            {
                resultItem.Insert(0, foundedLine.CreateReversed());
                temp.Remove(foundedLine);
                continue;
            }

            #endregion

            #region If the ends of the curve are not connected to any other curve of the contour

            result.Add(resultItem);
            resultItem = new List<Curve>();

            var item = temp.First(); // added any curve to start the search for connections
            resultItem.Add(item);
            temp.Remove(item);

            #endregion
        }

        // The last open chain is added after the loop; a set with one curve yields one chain
        // holding that curve.
        result.Add(resultItem);
        return result;
    }
    /// <summary>
    /// Treats the list as a closed loop: each curve's end is compared with the next curve's start,
    /// and the last curve wraps to the first. Where the gap is 0.00001 or more, the curve is
    /// replaced by a line from its own start to that next start. Replacements keep their start
    /// point, so the later comparison against result[0] is unaffected.
    /// </summary>
    List<Curve> CorrectEndPoints(IList<Curve> lines)
    {
        var result = new List<Curve>(lines);
        for (int i = 0; i < result.Count; i++)
        {
            var currentLine = result[i];
            var currentLineEndPoint = currentLine.GetEndPoint(1);
            var j = i != result.Count - 1 ? i + 1 : 0;
            var neighbourCurveStartPoint = result[j].GetEndPoint(0);

            if (currentLineEndPoint.DistanceTo(neighbourCurveStartPoint) >= 0.00001)
            {
                var cline = Line.CreateBound(currentLine.GetEndPoint(0), neighbourCurveStartPoint);
                result[i] = cline;
            }
        }

        return result;
    }
    RTree<Curve> GetCurvesTree(List<Curve> curves, double offset)
    {
        var result = new RTree<Curve>();
        foreach (var curve in curves)
        {
            var bb = GetBoundingBox(curve, offset);
            result.Add(bb, curve);
        }

        return result;
    }
    Rectangle GetBoundingBox(Curve curve, double offset)
    {
        // Tessellation gives points along the curve, so the box covers its whole extent and not
        // only its endpoints.
        var tps = curve.Tessellate();
        return GetBoundingBox(tps, offset);
    }
    static Rectangle GetBoundingBox(IList<XYZ> tps, double offset)
    {
        var minX = tps.Min(p => p.X) - offset;
        var maxX = tps.Max(p => p.X) + offset;
        var minY = tps.Min(p => p.Y) - offset;
        var maxY = tps.Max(p => p.Y) + offset;
        var minZ = tps.Min(p => p.Z) - offset;
        var maxZ = tps.Max(p => p.Z) + offset;

        return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
    }
    List<Curve> GetModifyEndPointCurves(IList<Curve> curves)
    {
        return CorrectEndPoints(curves).ToList();
    }

}
