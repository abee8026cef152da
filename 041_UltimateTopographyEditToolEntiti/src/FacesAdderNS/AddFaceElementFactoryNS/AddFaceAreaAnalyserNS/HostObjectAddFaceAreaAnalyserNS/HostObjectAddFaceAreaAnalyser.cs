/*
 * Turns a host object's geometry into add-face areas. Faces come from the injected face collector
 * and are grouped by the orientation class of their normal's Z component. Each orientation group
 * is split into connected groups by the injected sorter. Every connected group becomes one
 * AddFaceArea, with one HostObjectSubArea per face. A null element or one that is not a HostObject
 * gives an empty list.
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
            return new List<AddFaceArea>();

        if (element is not HostObject)
            return new List<AddFaceArea>();

        // Geometry is read with default Options, and the collector decides which faces count.
        IList<Face> allFaces = _faceCollector.CollectFaces(element.get_Geometry(new Options()));
        var faces = GroupFacesByNormal(allFaces);
        var addFaceAreas = new List<AddFaceArea>();
        // Each orientation group is split on its own, so connected faces in different orientation
        // classes end up in separate areas.
        foreach (var set in faces)
        {
            var groupsByConnection = CollectFacesByConnection(set.ToList());
            foreach (var group in groupsByConnection)
            {
                var addFaceArea = GetAddFaceArea(mainDocument, group, transform);
                addFaceAreas.Add(addFaceArea);
            }
        }

        return addFaceAreas;
    }

    private AddFaceArea GetAddFaceArea(Document mainDocument, IList<Face> set, Transform transform)
    {
        // Every face in the group gets its own sub-area, and all of them share the same transform.
        var subAreas = set.Select(s => new HostObjectSubArea(mainDocument, s, transform)).Cast<ISubArea>().ToList();
        return new AddFaceArea(mainDocument, subAreas);
    }

    private IList<IGrouping<NormalOrientation, Face>> GroupFacesByNormal(IList<Face> faces)
    {
        return faces.GroupBy(GetNormalOrientation).ToList();
    }

    private NormalOrientation GetNormalOrientation(Face face)
    {
        // Faces are classified only by the normal at parameter point (0,0), so a curved face gets
        // the class of its normal there.
        return face.ComputeNormal(UV.Zero).Z.GetNormalOrientation();
    }

    private IList<List<Face>> CollectFacesByConnection(IList<Face> faces)
    {
        return _connectFaceSorter.SortByConnection(faces);
    }
}
