/*
 * Precomputes and caches data for one mesh triangle of a face: its three vertices and vertex
 * indices, its bounding rectangle, its orientation relative to the face, its non-null neighbour
 * edges and a one-triangle solid. Everything is computed once in the constructor and the getters
 * only return the cached values. SharesEdgeWith compares vertex indices between two instances to
 * test adjacency.
 */
using UltimateTopographyEditTool.GlobalNS;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TriangleFaceInfo
{
    private readonly List<XYZ> _vertex;
    private readonly IList<uint> _vert;
    private readonly RTree.Rectangle _bBox;
    private readonly IList<MeshEdge> _neighbors;
    private readonly Solid _convertedSolid;
    private readonly NormalDirection _type;

    public TriangleFaceInfo(MeshTriangle faceTriangle, Face face)
    {
        // Vertices must be filled first, because the bounds, the orientation and the solid all
        // read _vertex.
        _vertex = GetVertexs(faceTriangle);
        _vert = GetVert(faceTriangle);
        _bBox = CreateBBox();
        _type = ComputeOrientation(face);
        _neighbors = CollectNeighbors(faceTriangle, face);
        // With the as cast, _convertedSolid is null when the built shape is not a Solid.
        _convertedSolid = ConvertToSolid();
    }

    public RTree.Rectangle GetBounds()
    {
        return _bBox;
    }

    public IList<MeshEdge> GetNeighbors()
    {
        return _neighbors;
    }

    public Solid GetSolid()
    {
        return _convertedSolid;
    }

    public NormalDirection GetOrientation()
    {
        return _type;
    }

    public bool HasThreeNeighbors()
    {
        // True only when MeshEdge.Create returned a non-null edge for each of the three edges.
        return GetNeighbors().Count == 3;
    }

    private Solid ConvertToSolid()
    {
        TessellatedFace tessellated = new TessellatedFace(_vertex, ElementId.InvalidElementId);
        return FaceShapeFactory.CreateShape(new List<TessellatedFace>() { tessellated }) as Solid;
    }

    private IList<MeshEdge> CollectNeighbors(MeshTriangle faceTriangle, Face face)
    {
        // Null results are dropped, so the list holds between zero and three edges.
        return Enumerable.Range(0, 3).Select(index => MeshEdge.Create(faceTriangle, face, index)).Where(w => w != null).ToList();
    }

    private IList<uint> GetVert(MeshTriangle triangle)
    {
        return Enumerable.Range(0, 3).Select(triangle.get_Index).ToList();
    }

    private List<XYZ> GetVertexs(MeshTriangle triangle)
    {
        return Enumerable.Range(0, 3).Select(triangle.get_Vertex).ToList();
    }

    private NormalDirection ComputeOrientation(Face face)
    {
        IList<UV> uvPoints = GetProjectedUV(face);
        if (!uvPoints.Any())
        {
            // If no vertex projects onto the face, the orientation is Undefined and the normal is
            // never evaluated.
            return NormalDirection.Undefined;
        }

        // The normal is taken at the average of the projected UVs. For example, (0,0), (2,0) and
        // (0,2) average to (2/3, 2/3).
        UV center = GetCenter(uvPoints);
        return SignHelper.ToSign(face.ComputeNormal(center).Normalize().Z);
    }

    private UV GetCenter(IList<UV> uvPoints)
    {
        return uvPoints.Aggregate((u, u1) => u + u1) / uvPoints.Count;
    }

    private IList<UV> GetProjectedUV(Face face)
    {
        // Vertices that fail to project are skipped, so the centre may be averaged from fewer than
        // three points.
        return _vertex.Select(s => face.Project(s)?.UVPoint).Where(w => w != null).ToList();
    }

    private RTree.Rectangle CreateBBox()
    {
        return ServiceLocator.GetRectangleIndexer().ComputeBounds(_vertex);
    }

    public bool SharesEdgeWith(TriangleFaceInfo tri)
    {
        // Exactly two shared index values means a shared edge. An identical triangle shares three
        // and returns false, and a triangle that only touches at a corner shares one and also
        // returns false.
        return _vert.Where(v => tri._vert.Contains(v)).Count() == 2;
    }
}
