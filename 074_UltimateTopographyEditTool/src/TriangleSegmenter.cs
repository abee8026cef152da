/*
 * Splits a face into segments. The temporary face is triangulated, its valid triangles are grouped
 * by the path grouper, and each group becomes a FaceSegment tied to both faces and the document. A
 * null temporary face or a failed triangulation yields an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TriangleSegmenter(IPathGrouper pathGrouperParam) : IFaceTransformer
{
    Document doc;
    public IList<IGeometryMatcher> TransformFace(Document docParam,Face faceParam, Transform linkTransformParam, Face tmpFaceParam)
    {
        if (tmpFaceParam is null)
        {
            return new List<IGeometryMatcher>();
        }

        // doc is stored before CreateSegments runs, because CreateSegments passes it to every
        // FaceSegment.
        doc = docParam;
        IList<List<TriangleFaceInfo>> triangulatedMesh = TriangulateFace(tmpFaceParam);
        
        return CreateSegments(triangulatedMesh, faceParam, tmpFaceParam);
    }
    
    private IList<List<TriangleFaceInfo>> TriangulateFace(Face tmpFaceParam)
    {
        // 0.25 is the level of detail on Revit's 0 to 1 scale, so the mesh is fairly coarse.
        Mesh mesh = tmpFaceParam.Triangulate(0.25);
        if (mesh is null)
        {
            return new List<List<TriangleFaceInfo>>();
        }

        IList<TriangleFaceInfo> triangles = CollectTriangles(mesh, tmpFaceParam);
        return GroupTriangles(triangles);
    }
    
    private IList<List<TriangleFaceInfo>> GroupTriangles(IList<TriangleFaceInfo> trianglesParam)
    {
        return pathGrouperParam.GroupWaypoints(trianglesParam);
    }

    private IList<TriangleFaceInfo> CollectTriangles(Mesh meshParam, Face faceParam)
    {
        // Every triangle index is visited, and triangles whose TriangleFaceInfo is not valid are
        // dropped before grouping.
        return Enumerable.Range(0, meshParam.NumTriangles)
                                .Select(meshParam.get_Triangle)
                                .Select(triangleParam => new TriangleFaceInfo(triangleParam, faceParam))
                                .Where(triangleParam => triangleParam.IsValid)
                                .ToList();
    }

    private IList<IGeometryMatcher> CreateSegments(IList<List<TriangleFaceInfo>> triangleGroupsParam, Face firstFaceParam, Face secondFaceParam)
    {
        return triangleGroupsParam.Select(groupParam => new FaceSegment(doc, groupParam, firstFaceParam, secondFaceParam))
                                          .Cast<IGeometryMatcher>()
                                          .ToList();
    }
}
