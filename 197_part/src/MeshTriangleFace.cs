/*
 * Wraps one mesh triangle of a Revit face and precomputes everything later queries need: vertex
 * positions, mesh vertex indexes, a bounding rectangle, an orientation from the parent face
 * normal, per-vertex edge objects, and a one-face tessellated solid. All of this is fixed in the
 * constructor and exposed through getters. SharesEdgeWith compares vertex indexes to find
 * neighbouring triangles.
 */
#region Namespaces

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;

#endregion

internal sealed class MeshTriangleFace
{
    private readonly List<XYZ> FaceTriangleXYZs;
    private readonly IList<uint> FaceTriangleIndexes;
    private readonly RTree.Rectangle Rectangle;
    private readonly IList<TriangleEdge> ParentFaceAdjasentTriangles;
    private readonly Solid TriangleFace;
    private readonly FaceOrientation ParentFaceNormal;

    public MeshTriangleFace(MeshTriangle faceTriangle, Face parentFace)
    {
        // The vertices are read first because the rectangle, the orientation and the solid are all
        // computed from this list.
        FaceTriangleXYZs = GetTriangleXYZList(faceTriangle);
        FaceTriangleIndexes = GetTriangleIndexes(faceTriangle);
        Rectangle = GetRectangleFromTriangle();
        ParentFaceNormal = GetFaceNormal(parentFace);
        ParentFaceAdjasentTriangles = GetAdjastentTriangles(faceTriangle, parentFace);
        TriangleFace = GetSolidFromXYZList();
    }

    public RTree.Rectangle GetBounds()
    {
        return Rectangle;
    }

    public IList<TriangleEdge> GetEdges()
    {
        return ParentFaceAdjasentTriangles;
    }

    public Solid GetSolid()
    {
        return TriangleFace;
    }

    public FaceOrientation GetOrientation()
    {
        return ParentFaceNormal;
    }

    public bool IsTriangle()
    {
        // True when three edge objects exist, one per triangle vertex index.
        return GetEdges().Count == 3;
    }

    #region Metods

    private Solid GetSolidFromXYZList()
    {
        TessellatedFace tessellatedFace =
            new TessellatedFace(FaceTriangleXYZs, Autodesk.Revit.DB.ElementId.InvalidElementId);

        // Builds a solid from the single triangle face with no material. The result is null if the
        // factory's result is not a Solid.
        return SolidFactory.CreateTessellatedShape(new List<TessellatedFace> { tessellatedFace }) as Solid;
    }

    private IList<TriangleEdge> GetAdjastentTriangles(MeshTriangle faceTriangle, Face face)
    {
        return Enumerable.Range(0, 3)
            .Select(i => new TriangleEdge(faceTriangle.get_Index(i), face))
            .Where(edge => edge != null)
            .ToList();
    }

    private IList<uint> GetTriangleIndexes(MeshTriangle faceTriangle)
    {
        return Enumerable.Range(0, 3)
            .Select(i => faceTriangle.get_Index(i))
            .ToList();
    }

    private List<XYZ> GetTriangleXYZList(MeshTriangle faceTriangle)
    {
        return Enumerable.Range(0, 3)
            .Select(i => faceTriangle.get_Vertex(i))
            .ToList();
    }

    private FaceOrientation GetFaceNormal(Face face)
    {
        var uvPoints = GetUV(face);

        // When no vertex projects onto the face, the orientation is Unknown.
        if (!uvPoints.Any()) return FaceOrientation.Unknown;

        var point = CalculateCenterUV(uvPoints);

        // Only the Z component of the unit normal at the averaged UV point is passed to the
        // classifier.
        double z = face.ComputeNormal(point).Normalize().Z;

        return OrientationClassifier.GetNormal(z);
    }

    private UV CalculateCenterUV(IList<UV> uv)
    {
        // Averages the UV points. For example, (0,0), (2,0) and (1,3) sum to (3,3), and dividing
        // by 3 gives (1,1).
        return uv.Aggregate((a, b) => a + b) / ((double)uv.Count);
    }

    private IList<UV> GetUV(Face face)
    {
        // Vertices whose projection onto the face returns null are skipped, so the average may use
        // fewer than three points.
        return FaceTriangleXYZs.Select(p => face.Project(p)?.UVPoint)
            .Where(p => p != null)
            .ToList();
    }

    private RTree.Rectangle GetRectangleFromTriangle()
    {
        return BoundsFactory.GetInstance().GetRectangleFromPoints(FaceTriangleXYZs);
    }

    /// <summary>
    /// Checks whether both triangles have exactly two vertex indexes in common
    /// </summary>
    /// <param name="mainTriangle"></param>
    /// <returns></returns>
    public bool SharesEdgeWith(MeshTriangleFace mainTriangle)
    {
        // Counts this triangle's indexes that also appear in the other triangle. For {4,7,9}
        // against {7,9,12} the count is 2, so they share an edge; an identical triangle gives 3
        // and returns false.
        var equalItemsCount = FaceTriangleIndexes.Count(index => mainTriangle.FaceTriangleIndexes.Contains(index));

        return equalItemsCount == 2;
    }

    #endregion Metods
}
