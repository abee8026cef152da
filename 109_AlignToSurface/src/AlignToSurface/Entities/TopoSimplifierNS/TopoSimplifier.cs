/*
 * Reduces a toposurface mesh by merging vertices close together in plan, then rebuilding the
 * remaining triangles with TessellatedShapeBuilder. Each vertex maps to the index of the first
 * vertex of its group. Triangles whose three mapped corners are not all different are dropped. One
 * overload takes a fixed tolerance; the other doubles the tolerance until fewer groups than the
 * requested point count remain.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;

namespace AlignToSurface.Entities.TopoSimplifierNS;

public partial class TopoSimplifier : ITopoSimplifier
{
    /// <summary>
    /// Shared by both Simplify overloads and read by getNeighborhoodSquare. Each call resets it,
    /// and the point-count path doubles it in place.
    /// </summary>
    private double mTolerance;

    public Mesh Simplify(TopographySurface topo, double tolerance)
    {
        mTolerance = tolerance;

        var topoMesh = getTopoMesh(topo);
        if (topoMesh == null) return null;

        var groupsOfSimilarPointsIds = getGroupsOfSimilarPointsIds(topoMesh, out var count);
        var triangles = getUniqueTriangles(topoMesh, groupsOfSimilarPointsIds);

        // Only a Mesh is taken from the build result; if the builder yields none, the result is
        // null.
        return simlifyTopo(topoMesh.Vertices, triangles).FirstOrDefault(x => x is Mesh) as Mesh;
    }
    public IList<GeometryObject> Simplify(TopographySurface topo, int pointsCount)
    {
        mTolerance = 1;
        var topomesh = getTopoMesh(topo);
        if (topomesh == null) return null;
        var groupsOfSimilarPointsIds = getGroupsOfSimilarPointsIds(topomesh, pointsCount);
        var triangles = getUniqueTriangles(topomesh, groupsOfSimilarPointsIds);
        return simlifyTopo(topomesh.Vertices, triangles);
    }

    private Dictionary<int, int> getGroupsOfSimilarPointsIds(Mesh topomesh, int pointsCount)
    {
        Dictionary<int, int> groupsOfSimilarPointsIds;
        while (true)
        {
            groupsOfSimilarPointsIds = getGroupsOfSimilarPointsIds(topomesh, out int count);
            // Example with pointsCount 100: tolerance 1 gives 250 groups, 2 gives 140 and 4 gives
            // 90. The loop stops and keeps the grouping from tolerance 4.
            if (count < pointsCount) break;
            mTolerance *= 2;
        }
        return groupsOfSimilarPointsIds;
    }

    private List<Triangle> getUniqueTriangles(Mesh topomesh, Dictionary<int, int> groupsOfSimilarPointsIds)
    {
        var triangles = new List<Triangle>();
        for (int i = 0; i < topomesh.NumTriangles; i++)
        {
            var triangle = topomesh.get_Triangle(i);
            // Corners are replaced by their group representatives. Corners 3, 8 and 9 mapping to
            // 3, 3 and 9 leave two distinct indices, so that collapsed triangle is skipped.
            var indexes = Enumerable.Range(0, 3).Select(x => triangle.get_Index(x))
                .Select(x => groupsOfSimilarPointsIds[(int)x]).Distinct().ToList();
            if (indexes.Count() == 3)
                triangles.Add(new Triangle(indexes));
        }
        return triangles;
    }

    private Mesh getTopoMesh(TopographySurface topo)
    {
        return topo.get_Geometry(new Options()).FirstOrDefault(x => x is Mesh) as Mesh;
    }

    private Dictionary<int, int> getGroupsOfSimilarPointsIds(Mesh topoMesh, out int count)
    {
        var groups = new Dictionary<int, int>();
        var vertices = topoMesh.Vertices;
        var rTree = new RTree<VertexEntry>();
        count = 0;
        for (int i = 0; i < vertices.Count; i++)
        {
            var vertice = vertices[i];
            var square = getNeighborhoodSquare(vertice);
            // Squares have side mTolerance around each vertex. With tolerance 1, vertices at x 0
            // and 0.8 on the same y give the ranges -0.5 to 0.5 and 0.3 to 1.3, which overlap, so
            // the second vertex joins the first.
            var points = rTree.Intersects(square).Concat(rTree.Intersects(square)).ToList();
            if (points.Any())
            {
                // The vertex joins the first group found, so the groups depend on vertex order.
                groups.Add(i, points.First().GetNumber());
            }
            else
            {
                var point = new VertexEntry(vertice, i);
                rTree.Add(square, point);
                // Only a vertex with no nearby group starts a new one, mapped to itself, and
                // raises count.
                groups.Add(i, i);
                count++;
            }
        }
        return groups;
    }

    private Rectangle getNeighborhoodSquare(XYZ vertice)
    {
        float minX = (float)(vertice.X - mTolerance * 0.5);
        float maxX = (float)(vertice.X + mTolerance * 0.5);
        float minY = (float)(vertice.Y - mTolerance * 0.5);
        float maxY = (float)(vertice.Y + mTolerance * 0.5);
        // Every square spans the same Z range, so height never separates vertices.
        return new Rectangle(minX, minY, maxX, maxY, 0f, 1f);
    }

    private IList<GeometryObject> simlifyTopo(IList<XYZ> vertices, List<Triangle> triangles)
    {
        var tessellatedFaces = getTessFaces(vertices, triangles);
        return simlifyTopo(tessellatedFaces);
    }

    private IList<GeometryObject> simlifyTopo(IList<TessellatedFace> tessellatedFaces)
    {
        var tsBuilder = new TessellatedShapeBuilder();
        tsBuilder.OpenConnectedFaceSet(true);
        foreach (var face in tessellatedFaces)
        {
            tsBuilder.AddFace(face);
        }
        tsBuilder.CloseConnectedFaceSet();
        tsBuilder.Target = TessellatedShapeBuilderTarget.Solid;
        // A solid is requested, but Salvage lets the builder return whatever geometry it can
        // build.
        tsBuilder.Fallback = TessellatedShapeBuilderFallback.Salvage;
        tsBuilder.Build();
        var points = tsBuilder.GetBuildResult();
        return points.GetGeometricalObjects();
    }

    private IList<TessellatedFace> getTessFaces(IList<XYZ> vertices, List<Triangle> triangles)
    {
        return triangles.Select(x => getTessFace(x, vertices)).ToList();
    }

    private TessellatedFace getTessFace(Triangle triangle, IList<XYZ> vertices)
    {
        // Indices are representatives within the unchanged vertex list, so no renumbering is
        // needed.
        var xyzList = triangle.GetIndexes().Select(i => vertices[i]).ToList();
        return new TessellatedFace(xyzList, ElementId.InvalidElementId);
    }

    private sealed partial class Triangle
    {
        private readonly IList<int> mIndexes;

        public Triangle(IList<int> indexes)
        {
            mIndexes = indexes;
        }
    }

    private sealed partial class VertexEntry
    {
        private readonly XYZ mPoint;
        private readonly int mNumber;

        public VertexEntry(XYZ point, int number)
        {
            mPoint = point;
            mNumber = number;
        }
    }
}
