/*
 * Resolves a picked reference to the group of faces nearest the picked point. Faces are found and
 * grouped once per element, and each group is split further by the sign of its faces' normal Z
 * component. The result is cached until Initialize starts a new cache for a document. GetFaces
 * then ranks the cached groups by their distance to the reference's global point.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FaceGroupResolver : IFaceResolver
{
    private readonly IFaceFinder _faceFinder;
    private readonly IFaceGrouper _faceGrouper;
    /// <summary>
    /// The key is the reference that first triggered the lookup. Hits are matched by element and
    /// linked element ids, not by the dictionary's own key equality.
    /// </summary>
    private Dictionary<Reference, IList<List<Face>>> _faces;
    private Document _document;

    public FaceGroupResolver(IFaceFinder faceFinder, IFaceGrouper faceGrouper)
    {
        _faceFinder = faceFinder;
        _faceGrouper = faceGrouper;
    }

    /// <summary>
    /// Must run before GetFaces because it creates the cache; calling it again drops every cached
    /// group.
    /// </summary>
    public void Initialize(Document document)
    {
        _faces = new Dictionary<Reference, IList<List<Face>>>();
        _document = document;
    }

    public IList<Face> GetFaces(Reference reference)
    {
        var faces = GetFaceGroups(reference);

        return GetClosestGroup(faces, reference);
    }

    private IList<Face> GetClosestGroup(IList<List<Face>> faces, Reference reference)
    {
        // Groups in which no face accepts the projection rank last, and with no groups at all the
        // result is null.
        return faces.OrderBy(q => GetMinDistance(q, reference.GlobalPoint)).FirstOrDefault();
    }

    private double GetMinDistance(List<Face> list, XYZ point)
    {
        // Project returns null when the point cannot be projected onto a face, and such faces are
        // skipped; a group with none left scores double.MaxValue. Example: distances 2.5 and 0.8
        // give 0.8, so this group beats one scoring 1.2.
        return list.Select(reference => reference.Project(point)).Where(r => r != null).Select(r => r.Distance).OrderBy(q => q).DefaultIfEmpty(double.MaxValue).FirstOrDefault();
    }

    private IList<List<Face>> GetFaceGroups(Reference reference)
    {
        // A cache miss yields null, because FirstOrDefault on the dictionary returns a default
        // pair whose Value is null.
        return GetFromMemory(reference) ?? GetFromFloor(reference);
    }

    private IList<List<Face>> GetFromFloor(Reference reference)
    {
        var faces = _faceFinder.FindFaces(reference, _document);
        var resultList = _faceGrouper
            .GroupFaces(faces)
            .SelectMany(GroupByElevation)
            .Select(q => q.ToList())
            .ToList();
        // Reached only after a miss on the same ids, so an element already cached never gets a
        // second entry.
        _faces.Add(reference, resultList);
        return resultList;
    }

    private IList<List<Face>> GetFromMemory(Reference reference)
    {
        return _faces.FirstOrDefault(q => Equals(q.Key, reference)).Value;
    }

    private bool Equals(Reference reference, Reference reference1)
    {
        return reference.ElementId.Equals(reference1.ElementId) && reference.LinkedElementId.Equals(reference1.LinkedElementId);
    }

    private IList<IGrouping<FaceOrientation, Face>> GroupByElevation(IList<Face> faces)
    {
        return faces.GroupBy(GetGroupByElevationKey).ToList();
    }

    private FaceOrientation GetGroupByElevationKey(Face face)
    {
        // The normal is taken at UV.Zero only, so a curved face is classified by its direction at
        // that single parameter point.
        return SignHelpers.ClassifySign(face.ComputeNormal(UV.Zero).Z);
    }
}
