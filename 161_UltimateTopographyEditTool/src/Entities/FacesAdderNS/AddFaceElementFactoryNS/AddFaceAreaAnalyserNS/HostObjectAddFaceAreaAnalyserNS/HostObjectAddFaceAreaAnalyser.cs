/*
 * Builds add-face areas only for host objects. Faces from the element's geometry are grouped by
 * the orientation of their normal's Z component. Each group is then split into sets of connected
 * faces by the connect-face sorter. Every connected set becomes one area with a host-object
 * sub-area per face. A null element or a non-host object yields an empty list.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.FacesAdderNS.ConnectFaceSorterNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.HostObjectAddFaceAreaAnalyserNS;

internal class HostObjectAddFaceAreaAnalyser : IHostObjectAddFaceAreaAnalyser
{
    private readonly IFaceCollector _faceCollector;
    private readonly IConnectFaceSorter _connectFaceSorter;

    public HostObjectAddFaceAreaAnalyser(IFaceCollector faceCollector, IConnectFaceSorter connectFaceSorter)
    {
        _faceCollector = faceCollector;
        _connectFaceSorter = connectFaceSorter;
    }

    public IList<AddFaceArea> Analyse(Document mainDocument, Element element, Transform transform)
    {
        if (element is null)
        {
            return new List<AddFaceArea>();
        }

        if (element is not HostObject hostObject)
        {
            return new List<AddFaceArea>();
        }

        var faces = _faceCollector.CollectFaces(element.get_Geometry(new Options()));
        var normalGroups = GroupFacesByNormal(faces);
        var results = new List<AddFaceArea>();
        // One area is added per connected set within each orientation group, so two disjoint
        // regions facing the same way give two areas.
        foreach (var normal in normalGroups)
        {
            var connectedFaces = CollectFacesByConnection(normal.ToList());
            foreach (var set in connectedFaces)
            {
                var addPlace = GetAddFaceArea(mainDocument, set, transform);
                results.Add(addPlace);
            }
        }

        return results;
    }

    private AddFaceArea GetAddFaceArea(Document mainDocument, IList<Face> set, Transform transform)
    {
        // Every face in the set carries the same outer transform into its sub-area.
        var subSlabs = set.Select(s => new HostObjectSubArea(mainDocument, s, transform)).Cast<ISubArea>().ToList();

        return new AddFaceArea(mainDocument, subSlabs);
    }

    private IList<IGrouping<NormalOrientation, Face>> GroupFacesByNormal(IList<Face> faces)
    {
        return faces.GroupBy(GetNormalOrientation).ToList();
    }

    private NormalOrientation GetNormalOrientation(Face face)
    {
        // The normal is sampled only at UV (0,0), so a curved face is classed by the direction at
        // that single point.
        return face.ComputeNormal(UV.Zero).Z.GetNormalOrientation();
    }

    private IList<List<Face>> CollectFacesByConnection(IList<Face> faces)
    {
        return _connectFaceSorter.SortByConnection(faces);
    }
}
