/*
 * Cuts a topography mesh at a given height into line segments and chains them into polylines. The
 * overload taking a TopographySurface must run first: it reads the surface's mesh and indexes
 * every triangle in an R-tree by its bounds, kept in _triangles for later calls. Each call with an
 * elevation then fetches the triangles overlapping a thin slab at that height across the whole XY
 * extent. It cuts each triangle into at most one chord, or keeps all its edges if the triangle
 * lies flat at that height. The pieces pass through a ServiceLocator call, and the segment builder
 * joins them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;
using UltimateTopographyEditTool.Common.Compareres;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class MeshContourExtractor : IPolylineSampler
{
    private readonly ISegmentBuilder _segmentBuilder;
    private readonly IRectangleIndexer _faceBounds;
    private RTree<MeshTriangle> _triangles;

    public MeshContourExtractor(
        ISegmentBuilder segmentBuilder,
        IRectangleIndexer faceBounds)
    {
        _segmentBuilder = segmentBuilder;
        _faceBounds = faceBounds;
    }

    public List<List<(XYZ, XYZ)>> SampleTopoPolylines(double elevation)
    {
        var searchBounds = GetSearchBounds(elevation);
        var faces = GetFaces(searchBounds);
        var lines = GetLines(faces, elevation);

        return _segmentBuilder.BuildSegments(lines);
    }

    private IList<(XYZ, XYZ)> GetLines(
        IList<MeshTriangle> faces,
        double elevation)
    {
        var lines = faces
            .SelectMany(x => GetLines(x, elevation))
            .ToList();

        return ServiceLocator.eol().__nf2118cbc06ab7aebcb756f72(lines);
    }

    private IList<(XYZ, XYZ)> GetLines(
        MeshTriangle triangle,
        double elevation)
    {
        var uvz = Enumerable
            .Range(0, 3)
            .Select(triangle.get_Vertex)
            .ToList();
        var lines = GetLines(triangle);

        // When all three vertices lie within 1e-10 of the elevation, the triangle is flat on the
        // cut plane, so its edges are themselves contour lines.
        if (uvz.All(point => Math.Abs(point.Z - elevation) < 1e-10))
        {
            return lines
                .Select(line => (line.GetEndPoint(0), line.GetEndPoint(1)))
                .ToList();
        }

        var chord = GetChord(lines, elevation);
        // A triangle crossing the plane gives two distinct points. One touching the plane only at
        // a vertex gives one point and is dropped, as is any count other than two.
        if (chord.Count != 2)
            return new List<(XYZ, XYZ)>();

        return new List<(XYZ, XYZ)>
        {
            (chord[0], chord[1])
        };
    }

    private IList<XYZ> GetChord(
        IList<Line> lines,
        double elevation)
    {
        // Hits are merged within 1e-10, because a vertex on the plane is reported by both edges
        // that meet there.
        return lines
            .SelectMany(x => GetIntersection(x, elevation))
            .Where(point => point != null)
            .Distinct(new XYZComparer(1e-10))
            .ToList();
    }

    private IEnumerable<XYZ> GetIntersection(
        Line line,
        double elevation)
    {
        var endPointsCache = Enumerable
            .Range(0, 2)
            .Select(line.GetEndPoint)
            .ToList();
        var endPointsZsCache = endPointsCache
            .Select(x => x.Z)
            .ToList();
        // These are the endpoints lying within 1e-10 of the elevation; if the CollectionHelper
        // check on them passes, they are returned as the hits and no interpolation is done.
        var endZsAreEquals = endPointsCache
            .Where(point => Math.Abs(point.Z - elevation) < 1e-10)
            .ToList();
        if (CollectionHelper.bhg(endZsAreEquals))
            return endZsAreEquals;

        // With both ends strictly on the same side of the plane, the edge cannot reach it.
        if (endPointsZsCache.All(z => z > elevation)
            || endPointsZsCache.All(z => z < elevation))
        {
            return new List<XYZ>();
        }

        // This is the fraction along the edge where Z reaches the elevation. Ends at Z 2 and 6 cut
        // at 3 give t = 0.25, placing the point a quarter of the edge length from end 0 along
        // Direction.
        var t = (elevation - endPointsZsCache[0]) / (endPointsZsCache[1] - endPointsZsCache[0]);
        // A t outside 0..1, allowing 1e-10 of slack, would lie beyond the edge and is discarded.
        if (t < -1e-10 || t > 1.0000000001)
            return new List<XYZ>();
        
        return new List<XYZ>
        {
            line.GetEndPoint(0) + line.Length * t * line.Direction
        };
    }

    private IList<Line> GetLines(
        MeshTriangle triangle)
    {
        var lines = new List<Line>();

        for (var i = 0; i < 3; i++)
        {
            // Pairs vertices 0-1, 1-2 and 2-0 so the three edges close the triangle.
            var against = i == 2 ? 0 : i + 1;
            var pointA = triangle.get_Vertex(i);
            var pointB = triangle.get_Vertex(against);

            // Edges shorter than 0.0032808398950131233 are skipped, so a degenerate triangle can
            // yield fewer than three lines.
            if (pointA.DistanceTo(pointB) < 0.0032808398950131233)
                continue;

            lines.Add(Line.CreateBound(pointA, pointB));
        }

        return lines;
    }

    private IList<MeshTriangle> GetFaces(
        Rectangle bounds)
    {
        return _triangles.Intersects(bounds);
    }

    private Rectangle GetSearchBounds(
        double elevation)
    {
        var bounds = _triangles.getBounds();
        // An empty tree has no bounds, and null is returned then.
        if (bounds == null)
            return null;

        // Keeps the tree's full X and Y range and narrows Z to elevation ± 0.001, so only
        // triangles whose Z span reaches that height are fetched.
        return new Rectangle(
            bounds.get(0).Value.min, 
            bounds.get(1).Value.min, 
            bounds.get(0).Value.max, 
            bounds.get(1).Value.max, 
            (float)(elevation - 0.001), 
            (float)(elevation + 0.001));
    }

    public void SampleTopoPolylines(
        TopographySurface topography)
    {
        var mesh = GetMesh(topography);
        // Replaces any earlier index, so later elevation queries see only this surface.
        _triangles = CalculateTrianglesTree(mesh);
    }

    private RTree<MeshTriangle> CalculateTrianglesTree(
        Mesh mesh)
    {
        var tree = new RTree<MeshTriangle>();

        for (var i = 0; i < mesh.NumTriangles; i++)
        {
            var triangle = mesh.get_Triangle(i);
            tree.Add(_faceBounds.ComputeBounds(triangle), triangle);
        }

        return tree;
    }

    private Mesh GetMesh(
        TopographySurface topography)
    {
        // Takes the first Mesh in the surface's geometry, or null if there is none.
        return topography
            .get_Geometry(new Options())
            .FirstOrDefault(x => x is Mesh) as Mesh;
    }
}
