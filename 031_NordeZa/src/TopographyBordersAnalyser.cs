/*
 * Finds the border loops of a topography surface. Its mesh is split into triangle edges, every
 * edge that coincides with another edge is dropped so only edges belonging to a single triangle
 * remain, and those boundary edges are chained end to end into lists of lines. Padded 3D boxes in
 * an R-tree narrow both the coincidence search and the neighbour search. Each chain is finally
 * treated as closed, and small gaps between consecutive lines are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using NordeZa.InnerToolsNS;
using NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoBordersDefinerNS;
using RTree;
using Rectangle = RTree.Rectangle;

internal sealed class TopographyBordersAnalyser : ITopoBordersAnalyser
{
    /// <summary>
    /// Shared comparer used to merge triangle vertices that lie within 1e-5 of each other.
    /// </summary>
    private XYZComparer _xYZComparer = new XYZComparer();
    /// <summary>
    /// Padding added on each side of a line's bounding box in GetUniqLines, so touching or
    /// overlapping edges still share a box.
    /// </summary>
    private double _meshLinesQuantity = 0.001;
    public TopographyBordersAnalyser()
    {
    }

    public IList<List<Line>> GetBorders(TopographySurface topoSurface)
    {
        var mesh = GetTopoMesh(topoSurface);
        var topoBorders = BuildBorderLoops(mesh);
        return topoBorders;
    }

    private Mesh GetTopoMesh(TopographySurface topoSurface)
    {
        // Takes the first Mesh from the surface geometry with default options; yields null if
        // there is none.
        var meshGeom = topoSurface.get_Geometry(new Options()).FirstOrDefault(x => x is Mesh);
        return meshGeom as Mesh;
    }

    public IList<List<Line>> BuildBorderLoops(Mesh meshGeom)
    {
        var lines = GetLinesFromMesh(meshGeom);
        var uniqLines = GetUniqLines(lines);
        // Boundary edges are grouped into connected chains, and each chain then has its
        // end-to-start gaps closed.
        var chains = GetConnectedLines(uniqLines.Cast<Curve>().ToList())
            .Select(GetTopoOutlineLines)
            .ToList();
        return chains
            .Select(x => x.Cast<Line>().ToList())
            .ToList();
    }

    private IList<Line> GetLinesFromMesh(Mesh meshGeom)
    {
        // One entry per triangle, each giving up to three edges.
        return Enumerable.Range(0, meshGeom.NumTriangles)
            .Select(meshGeom.get_Triangle)
            .SelectMany(GetLinesFromTriangle)
            .ToList();
    }

    private IEnumerable<Line> GetLinesFromTriangle(MeshTriangle meshTriangle)
    {
        var points = Enumerable.Range(0, 3)
            .Select(meshTriangle.get_Vertex)
            .ToList();
        points = points.Distinct(_xYZComparer).ToList();
        var lines = new List<Line>();
        for (var i = 0; i < points.Count; i++)
        {
            // nextI wraps to 0, so three vertices give the edges 0→1, 1→2 and 2→0.
            var nextI = i == points.Count - 1 ? 0 : i + 1;
            try
            {
                // Line.CreateBound throws for points that are too close together, and the catch
                // drops that edge.
                var line = Line.CreateBound(points[i], points[nextI]);
                lines.Add(line);
            }
            catch (Exception)
            {
                //ignor null segments
            }
        }
        return lines;
    }

    private IList<Line> GetUniqLines(IList<Line> meshLines)
    {
        var rTree = new RTree<Line>();
        var uniqMeshLines = new List<Line>();

        foreach (var meshLine in meshLines)
        {
            var meshLineRectangle = GetRectangleFromLine(meshLine);
            // Broad phase by box overlap, then an exact check that one line lies on the other.
            var coincidedLines = rTree.Intersects(meshLineRectangle)
                .ToList()
                .Where(x=>IsLinesCoincides(meshLine, x))
                .ToList();
            // An edge shared by two triangles cancels out: edge A is kept, then its twin B finds
            // A, removes A and is not added, so neither remains.
            uniqMeshLines = uniqMeshLines.Except(coincidedLines).ToList();
            if (!coincidedLines.Any())
                uniqMeshLines.Add(meshLine);
            
            // Every line is indexed, including dropped ones, so a third copy still finds its
            // earlier matches.
            rTree.Add(meshLineRectangle, meshLine);
        }
        return uniqMeshLines;
    }

    private bool IsLinesCoincides(Line firstLine, Line secondLine)
    {
        // When both lengths are equal, secondLine counts as the longer one and firstLine is tested
        // against it.
        var lineLonger = firstLine.Length > secondLine.Length ? firstLine : secondLine;
        var remainingLine = new List<Line> { firstLine, secondLine }.Except(new List<Line> { lineLonger }).First();
        var startLinePoints = Enumerable.Range(0, 2)
            .Select(remainingLine.GetEndPoint)
            .ToList();
        // Both end points of the shorter line must lie within 1e-5 of the longer line; a null
        // projection fails the property pattern and counts as not coinciding.
        return startLinePoints.All(point => lineLonger.Project(point) is { Distance: < 1e-5 });
    }

    private Rectangle GetRectangleFromLine(Line line)
    {
        var meshPointsList = Enumerable.Range(0, 2)
            .Select(line.GetEndPoint)
            .ToList();
        var minX = meshPointsList.Min(x => x.X) - _meshLinesQuantity;
        var maxX = meshPointsList.Max(x => x.X) + _meshLinesQuantity;
        var minY = meshPointsList.Min(x => x.Y) - _meshLinesQuantity;
        var maxY = meshPointsList.Max(x => x.Y) + _meshLinesQuantity;
        var minZ = meshPointsList.Min(x => x.Z) - _meshLinesQuantity;
        var maxZ = meshPointsList.Max(x => x.Z) + _meshLinesQuantity;
        return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
    }

    private IList<IList<Curve>> GetConnectedLines(IList<Curve> uniqCuves)
    {
        // Holds the curves not yet placed in a chain; the loop runs until it is empty.
        var uniqCuvesHash = new HashSet<Curve>(uniqCuves);
        var res = new List<IList<Curve>>();
        var curCurveList = new List<Curve>();

        // Each curve's box is padded by 0.1, and a point query padded by 0.003 then finds every
        // curve with an end nearby.
        var rTree = GetRTreeFromCurves(uniqCuves.ToList(), 0.1);
        // First throws on an empty list, so at least one boundary edge is required.
        curCurveList.Add(uniqCuvesHash.First());
        uniqCuvesHash.Remove(curCurveList.First());
        while (uniqCuvesHash.Count > 0)
        {
            // Tries to extend the chain forward from the end point of its last curve.
            var cenrtalPoint = curCurveList.Last().GetEndPoint(1);
            var centralPointRectangle = GetRectangleFromPointsList(new List<XYZ> { cenrtalPoint }, 0.003);
            var curvesRelatedToCurrentPoint = rTree.Intersects(centralPointRectangle).Where(uniqCuvesHash.Contains).ToList();
            // A curve starting at the current end point (within 0.001) is appended as it is; one
            // ending there is appended reversed, so that direction stays continuous.
            var connectedLine = curvesRelatedToCurrentPoint.FirstOrDefault(x => x.GetEndPoint(0).DistanceTo(cenrtalPoint) < 0.001);
            if (connectedLine != null)
            {
                curCurveList.Add(connectedLine);
                uniqCuvesHash.Remove(connectedLine);
                continue;
            }
            connectedLine = curvesRelatedToCurrentPoint.FirstOrDefault(x => x.GetEndPoint(1).DistanceTo(cenrtalPoint) < 0.001);
            if (connectedLine != null)
            {
                curCurveList.Add(connectedLine.CreateReversed());
                uniqCuvesHash.Remove(connectedLine);
                continue;
            }

            // When nothing continues forward, the chain is extended backward from the start point
            // of its first line.
            cenrtalPoint = curCurveList.First().GetEndPoint(0);
            centralPointRectangle = GetRectangleFromPointsList(new List<XYZ> { cenrtalPoint }, 0.003);
            curvesRelatedToCurrentPoint = rTree.Intersects(centralPointRectangle).Where(uniqCuvesHash.Contains).ToList();
            // At the chain's start point, a curve ending there is prepended as it is, and one
            // starting there is prepended reversed.
            connectedLine = curvesRelatedToCurrentPoint.FirstOrDefault(x => x.GetEndPoint(1).DistanceTo(cenrtalPoint) < 0.001);
            if (connectedLine != null)
            {
                curCurveList.Insert(0, connectedLine);
                uniqCuvesHash.Remove(connectedLine);
                continue;
            }
            connectedLine = curvesRelatedToCurrentPoint.FirstOrDefault(x => x.GetEndPoint(0).DistanceTo(cenrtalPoint) < 0.001);
            if (connectedLine != null)
            {
                curCurveList.Insert(0, connectedLine.CreateReversed());
                uniqCuvesHash.Remove(connectedLine);
                continue;
            }
            // Neither end can grow, so the chain is complete and a new one starts from any
            // unplaced curve.
            res.Add(curCurveList);
            curCurveList = new List<Curve>();
            var newStartingLine = uniqCuvesHash.First();
            curCurveList.Add(newStartingLine);
            uniqCuvesHash.Remove(newStartingLine);
        }
        // The last chain is never closed inside the loop, so it is added here.
        res.Add(curCurveList);
        return res;
    }
    
    private List<Curve> GetTunedCuvesChain(IList<Curve> curves)
    {
        // Works on a copy so the caller's list is left unchanged.
        var curCurves = new List<Curve>(curves);
        for (var i = 0; i < curCurves.Count; i++)
        {
            var line = curCurves[i];
            var lineEndPoint = line.GetEndPoint(1);
            // Index wraps, so the last curve is joined to the first, making the chain a closed
            // loop.
            var nextI = i == curCurves.Count - 1 ? 0 : i + 1;
            var nextLineStartPoint = curCurves[nextI].GetEndPoint(0);
            if (nextLineStartPoint.DistanceTo(lineEndPoint) < 0.00001)
                continue;
            // Replaces the line so that it ends exactly at the next start point; for example,
            // (0,0,0)-(1,0,0) with the next line starting at (1.0002,0,0) becomes
            // (0,0,0)-(1.0002,0,0). Start points are never changed, so the wrap to index 0 still
            // sees the original start.
            var newLine = Line.CreateBound(line.GetEndPoint(0), nextLineStartPoint);
            curCurves[i] = newLine;
        }
        return curCurves;
    }

    private RTree<Curve> GetRTreeFromCurves(List<Curve> curves, double cuvePointMinMaxDelta)
    {
        var rTree = new RTree<Curve>();
        foreach (var curve in curves)
        {
            var rectangle = GetRectangleFromCurveStartEndPoints(curve, cuvePointMinMaxDelta);
            rTree.Add(rectangle, curve);
        }
        return rTree;
    }

    private Rectangle GetRectangleFromCurveStartEndPoints(Curve curve, double cuvePointMinMaxDelta)
    {
        // For a line, tessellation gives its two end points, so the box spans the line plus the
        // padding.
        var pointsSequence = curve.Tessellate();
        return GetRectangleFromPointsList(pointsSequence, cuvePointMinMaxDelta);
    }
    private static Rectangle GetRectangleFromPointsList(IList<XYZ> pointsSequence, double cuvePointMinMaxDelta)
    {
        var minX = pointsSequence.Min(x => x.X) - cuvePointMinMaxDelta;
        var maxX = pointsSequence.Max(x => x.X) + cuvePointMinMaxDelta;
        var minY = pointsSequence.Min(x => x.Y) - cuvePointMinMaxDelta;
        var maxY = pointsSequence.Max(x => x.Y) + cuvePointMinMaxDelta;
        var minZ = pointsSequence.Min(x => x.Z) - cuvePointMinMaxDelta;
        var maxZ = pointsSequence.Max(x => x.Z) + cuvePointMinMaxDelta;
        return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
    }

    private List<Curve> GetTopoOutlineLines(IList<Curve> lines)
    {
        return GetTunedCuvesChain(lines).ToList();
    }
}
