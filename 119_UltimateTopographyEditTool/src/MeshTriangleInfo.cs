/*
 * Holds the precomputed data for one mesh triangle of a face. This covers its three vertices and
 * mesh indices, a bounding rectangle for spatial indexing, an orientation from the face normal,
 * per-vertex edge adjacency records, and a one-face solid. Everything is computed once in the
 * constructor. Vertices are read first because the bounds, orientation and solid are built from
 * them. SharesTwoEdgesWith compares mesh indices to test for neighbouring triangles.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class MeshTriangleInfo
{
    private readonly List<XYZ> vertices;

    private readonly IList<uint> indices;

    private readonly RTree.Rectangle bounds;

    private readonly IList<EdgeAdjacency> adjacents;

    private readonly Solid solid;

    private readonly FaceOrientation orientation;

    public MeshTriangleInfo(MeshTriangle triangle, Face face)
    {
        vertices = GetVertices(triangle);
        indices = GetIndices(triangle);
        bounds = CreateBounds();
        orientation = ComputeOrientation(face);
        // Entries whose mhc() is NaN are dropped, so HasThreeAdjacents is true only when none were
        // dropped.
        adjacents = CreateAdjacents(triangle, face);
        solid = CreateSolid();
    }

    public RTree.Rectangle GetBounds()
    {
        return bounds;
    }

    public IList<EdgeAdjacency> GetAdjacents()
    {
        return adjacents;
    }

    public Solid GetSolid()
    {
        return solid;
    }

    public FaceOrientation GetOrientation()
    {
        return orientation;
    }

    public bool HasThreeAdjacents()
    {
        return GetAdjacents().Count == 3;
    }

    private Solid CreateSolid()
    {
        var tessellatedFace = new TessellatedFace(vertices, ElementId.InvalidElementId);
        // A single tessellated face with an invalid material id. The "as" cast leaves the solid
        // null if the builder returns something other than a Solid.
        return FaceSetBuilder2.BuildSolid(new List<TessellatedFace>
        {
            tessellatedFace
        }) as Solid;
    }

    private IList<EdgeAdjacency> CreateAdjacents(MeshTriangle triangle, Face face)
    {
        return (from index in Enumerable.Range(0, 3)
            select new EdgeAdjacency(triangle.get_Vertex(index), face)).Where((EdgeAdjacency p) => !AllEx.IsNan(p.mhc())).ToList();
    }

    private IList<uint> GetIndices(MeshTriangle triangle)
    {
        return (from index in Enumerable.Range(0, 3)
            select triangle.get_Index(index)).ToList();
    }

    private List<XYZ> GetVertices(MeshTriangle triangle)
    {
        return (from index in Enumerable.Range(0, 3)
            select triangle.get_Vertex(index)).ToList();
    }

    private FaceOrientation ComputeOrientation(Face face)
    {
        var uvs = ProjectVertices(face);
        if (!uvs.Any())
        {
            // Unknown when no vertex projects onto the face, which also keeps AverageUv from
            // dividing by zero.
            return FaceOrientation.Unknown;
        }

        var uV = AverageUv(uvs);
        // The normal is taken at the mean UV of the projected vertices, and only its Z sign is
        // classified.
        return SignHelpers.ClassifySign(face.ComputeNormal(uV).Normalize().Z);
    }

    private UV AverageUv(IList<UV> uvs)
    {
        return uvs.Aggregate((UV p, UV q) => p + q) / uvs.Count;
    }

    private IList<UV> ProjectVertices(Face face)
    {
        // Vertices whose projection onto the face fails are skipped.
        return vertices.Select((XYZ p) => face.Project(p)?.UVPoint).Where((UV p) => p is not null).ToList();
    }

    private RTree.Rectangle CreateBounds()
    {
        return ServiceContainer.mkp().CreateBounds(vertices);
    }

    public bool SharesTwoEdgesWith(MeshTriangleInfo other)
    {
        // Counts this triangle's indices that also appear in the other. For example, {1,2,3}
        // against {2,3,7} gives 2 and returns true, while an identical triangle gives 3 and
        // returns false.
        return indices.Count((uint q) => other.indices.Contains(q)) == 2;
    }
}
