/*
 * For a picked reference, returns the set of faces of its element that lies nearest the picked
 * point. CollectFaces(Document) must run first, because it sets the document and clears a
 * per-element cache. For each element, the faces from the face finder are grouped by the builder,
 * and each group is split again by the direction of its faces' normal Z. The result is cached, so
 * later picks on the same element skip that work.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FaceGroupingService(
IFaceFinder faceFinder,
IFaceGroupBuilder faceGroupBuilder) : IFaceCollector
{
    Dictionary<Reference, IList<List<Face>>> parts;
    Document doc;

    public void CollectFaces(Document docParam)
    {
        parts = new Dictionary<Reference, IList<List<Face>>>();
        doc = docParam;
    }
    
    public IList<Face> CollectFaces
    (
        Reference refParam
    )
    {
        var facesOfRefList = GetFacesOfMesh(refParam);

        return FindFacesClosestToReferencePosition(facesOfRefList, refParam);
    }

    private IList<Face> FindFacesClosestToReferencePosition(IList<List<Face>> meshesListFacesParam, Reference refParam)
    {
        // Groups are ranked by their closest face, and an empty outer list gives null.
        return meshesListFacesParam.OrderBy(facesListParam => ClosestDistanceFace(facesListParam, refParam.GlobalPoint)).FirstOrDefault();
    }
    
    private double ClosestDistanceFace(List<Face> facesListParam, XYZ point)
    {
        // Each face is measured at its UV origin, not at its nearest point. An empty face list
        // scores 0 and so ranks first.
        return facesListParam.Select(f => f.Evaluate(UV.Zero).DistanceTo(point)).OrderBy(i => i).FirstOrDefault();
    }

    private IList<List<Face>> GetFacesOfMesh(Reference refParam)
    {
        return GetMeshFromCache(refParam) ?? CreateMeshCacheEntry(refParam);
    }

    private IList<List<Face>> CreateMeshCacheEntry(Reference refParam)
    {
        IList<Face> meshesListFaces = faceFinder.FindFaces(refParam, doc);
        var         toReturn        = faceGroupBuilder.GroupFaces(meshesListFaces)
                                               .SelectMany<List<Face>, IGrouping<NormalDirection, Face>>(GroupByFaceNormalsZ)
                                               .Select(group => group.ToList())
                                               .ToList();

        parts.Add(refParam, toReturn);
        return toReturn;
    }

    private IList<List<Face>> GetMeshFromCache(Reference refParam)
    {
        // The lookup compares element and linked ids rather than Reference objects, so any pick on
        // the same element hits the cache. With no match, the default pair has a null Value, which
        // makes GetFacesOfMesh build the entry.
        return parts.FirstOrDefault(part => IsSameElement(part.Key, refParam)).Value;
    }

    private bool IsSameElement(Reference cachedRefParam, Reference refParam)
    {
        return cachedRefParam.ElementId.Equals(refParam.ElementId) &&
               cachedRefParam.LinkedElementId.Equals(refParam.LinkedElementId);
    }

    private IList<IGrouping<NormalDirection, Face>> GroupByFaceNormalsZ(IList<Face> faces)
    {
        return faces.GroupBy(face => SignHelper.ToSign(face.ComputeNormal(UV.Zero).Z)).ToList();
    }
}
