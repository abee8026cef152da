/*
 * Finds, for a picked reference, the group of faces nearest to the picked point. Faces come from
 * the face collector for the reference's element. The sorter splits them into connected groups,
 * and each group is split again by the orientation of its normal's Z component. The resulting sets
 * are cached per element, so Init must run first to set the document and reset the cache.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.FacesAdderNS.ConnectFaceSorterNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.AlignPointsFaceCollectorNS;

internal class AlignPointsFaceCollector : IAlignPointsFaceCollector
{
    private readonly IFaceCollector _faceCollector;
    private readonly IConnectFaceSorter _connectFaceSorter;
    /// <summary>
    /// Cache of face sets, matched by element id and linked element id rather than by the Reference
    /// object, so a new pick on the same element reuses the stored sets.
    /// </summary>
    private Dictionary<Reference, IList<List<Face>>> _dict;
    private Document _doc;

    public AlignPointsFaceCollector(
        IFaceCollector faceCollector,
        IConnectFaceSorter connectFaceSorter)
    {
        _faceCollector = faceCollector;
        _connectFaceSorter = connectFaceSorter;
    }

    public void Init(Document doc)
    {
        _dict = new();
        _doc = doc;
    }

    public IList<Face> GetFaces(Reference reference)
    {
        var setOfFaces = GetSetOfFaces(reference);

        return GetNearestSet(setOfFaces, reference);
    }

    private IList<Face> GetNearestSet(IList<List<Face>> setOfFaces, Reference reference)
    {
        // Picks the set whose closest face is nearest to the picked point; for example, sets at
        // 1.5 and 2.0 give the first. Returns null when there are no sets.
        return setOfFaces
            .OrderBy(x => DistanceToSet(x, reference.GlobalPoint))
            .FirstOrDefault();
    }

    private double DistanceToSet(List<Face> faces, XYZ point)
    {
        return faces
            .Select(s =>
            {
                var result = s.Project(point);
                // A point that cannot be projected onto this face ranks last.
                if (result == null)
                {
                    return double.MaxValue;
                }
                return result.XYZPoint.DistanceTo(point);
            })
            .OrderBy(x => x)
            .FirstOrDefault();
    }

    private IList<List<Face>> GetSetOfFaces(Reference reference)
    {
        var current = GetCurrent(reference);
        if (current is null)
        {
            current = CreateNew(reference);
        }
        return current;
    }

    private IList<List<Face>> CreateNew(Reference reference)
    {
        var faces = _faceCollector.Get(reference, _doc);
        var result = _connectFaceSorter.SortByConnection(faces)
            .SelectMany(GroupFacesByNormal)
            .Select(s => s.ToList())
            .ToList();
        _dict.Add(reference, result);
        return result;
    }

    private IList<List<Face>> GetCurrent(Reference reference)
    {
        // When nothing matches, FirstOrDefault yields a default pair whose Value is null, which
        // GetSetOfFaces treats as a cache miss.
        var current = _dict
            .FirstOrDefault(x => CompareReferences(x.Key, reference));
        return current.Value;
    }

    private bool CompareReferences(Reference reference1, Reference reference2)
    {
        return reference1.ElementId.Equals(reference2.ElementId) && reference1.LinkedElementId.Equals(reference2.LinkedElementId);
    }

    private IList<IGrouping<NormalOrientation, Face>> GroupFacesByNormal(IList<Face> faces)
    {
        return faces.GroupBy(GetNormalOrientation).ToList();
    }

    private NormalOrientation GetNormalOrientation(Face face)
    {
        // The orientation is judged from the normal at the UV origin only.
        return face.ComputeNormal(UV.Zero).Z.GetNormalOrientation();
    }
}
