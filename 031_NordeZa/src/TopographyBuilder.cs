/*
 * Creates a Revit topography surface from faces. Each face is triangulated, and mesh vertices
 * closer than distanceBetweenPoints in X and Y are merged into one point list. Each triangle
 * becomes a facet over indices into that list. Two R-trees of plan boxes do the merging: one while
 * collecting points, and one mapping each kept point back to its index.
 */
using System.Collections.Generic;
using System.Linq;
using NordeZa.TopographyTools.TopoCreationToolsNS.TopoFromFacesNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;
using Rectangle = RTree.Rectangle;

internal sealed class TopographyBuilder : ITopoFromFaces
{
    /// <summary>
    /// Half of the merge distance. The public Create sets it first, so every rectangle built
    /// afterwards uses the current value.
    /// </summary>
    private double _halfPointDistance;

    public TopographySurface Create(Document doc, IList<Face> faces, double cellSize, double distanceBetweenPoints)
    {
        _halfPointDistance = distanceBetweenPoints * 0.5;
        var meshesFromFaces = Create(faces, cellSize);
        var aggregatedXyZs = Create(meshesFromFaces);
        var rtreeForVertexIndex = Create(aggregatedXyZs);
        var topographyPolymeshFacets = Create(meshesFromFaces, rtreeForVertexIndex);
        return TopographySurface.Create(doc, aggregatedXyZs, topographyPolymeshFacets);
    }

    public TopographySurface Create(Document doc, IList<Face> faces, double cellSize)
    {
        return Create(doc, faces, cellSize, 0.03280839895013123);
    }

    private IList<PolymeshFacet> Create(IList<Mesh> list, RTree<(XYZ, int)> rtreeForVertexIndex)
    {
        return list.SelectMany(a => Create(a, rtreeForVertexIndex)).ToList();
    }

    private IEnumerable<PolymeshFacet> Create(Mesh mesh, RTree<(XYZ, int)> rtreeForVertexIndex)
    {
        return Enumerable
            .Range(0, mesh.NumTriangles)
            .Select(mesh.get_Triangle)
            .Select(a => Create(a, rtreeForVertexIndex))
            .Where(a => a != null);
    }

    private PolymeshFacet Create(MeshTriangle meshTriangle, RTree<(XYZ, int)> rtreeForVertexIndex)
    {
        // Each corner takes the nearest indexed point whose box overlaps its own. A corner with no
        // match gives a default tuple with a null XYZ and is dropped. Distinct then removes
        // corners that merged into the same point. For example, with the default distance, two
        // corners 0.005 apart can map to one index, leaving two vertices and discarding the
        // triangle.
        var vertex = Enumerable
            .Range(0, 3)
            .Select(meshTriangle.get_Vertex)
            .Select(a =>
            (
                from bestMatch in rtreeForVertexIndex.Intersects(Create(a))
                orderby bestMatch.Item1.DistanceTo(a)
                select bestMatch
            ).FirstOrDefault())
            .Where(a => a.Item1 != null)
            .Select(a => a.Item2)
            .Distinct()
            .ToList();

        if (vertex.Count != 3)
        {
            return null;
        }

        return new PolymeshFacet(vertex[0], vertex[1], vertex[2]);
    }

    private RTree<(XYZ, int)> Create(IList<XYZ> list)
    {
        var rTreeForVertexIndex = new RTree<(XYZ, int)>();
        for (var index = 0; index < list.Count; ++index)
        {
            var point = list[index];
            var rTreeValue = Create(point);
            // Only the first point in each neighbourhood is indexed; the list holds no other.
            if (!rTreeForVertexIndex.Intersects(rTreeValue).Any())
            {
                rTreeForVertexIndex.Add(rTreeValue, (point, index));
            }
        }

        return rTreeForVertexIndex;
    }

    private IList<XYZ> Create(IList<Mesh> list)
    {
        // Near-duplicate points (shared corners of adjacent faces) are dropped by the same box
        // rule as the index, so the surface gets each point once.
        var rTree = new RTree<(XYZ, int)>();
        var result = new List<XYZ>();
        foreach (var point in list.SelectMany(a => a.Vertices))
        {
            if (rTree.Intersects(Create(point)).Any()) continue;
            rTree.Add(Create(point), (point, result.Count));
            result.Add(point);
        }

        return result;
    }

    private IList<Mesh> Create(IList<Face> faceList, double cellSize)
    {
        // cellSize is passed straight to Face.Triangulate as its level-of-detail argument.
        return faceList.Select(a => a.Triangulate(cellSize)).ToList();
    }

    private Rectangle Create(XYZ point)
    {
        // Boxes span only X and Y, with a fixed 0 to 1 third range, so Z never affects merging.
        // Two points overlap when they are within distanceBetweenPoints on both axes. Coordinates
        // are narrowed to float.
        return new((float)(point.X - _halfPointDistance), (float)(point.Y - _halfPointDistance), (float)(point.X + _halfPointDistance), (float)(point.Y + _halfPointDistance), 0f, 1f);
    }

}
