/*
 * Holds the curve geometry of one import instance, keyed by layer id, together with the reference
 * it came from, and returns the curves for a layer.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS.ImportInstanceAnalyserNS;

internal class ImportInstanceData
{
    private readonly Dictionary<ElementId, List<GeometryObject>> _layerToGeomObjectDict;

    public Reference Reference { get; }

    public ImportInstanceData(Reference reference, Dictionary<ElementId, List<GeometryObject>> layerToGeomObjectDict)
    {
        _layerToGeomObjectDict = layerToGeomObjectDict;
        Reference = reference;
    }

    public IList<GeometryObject> GetGeomObjectSOnLayer(ElementId layerId)
    {
        // Scans the entries and matches keys with Equals. A missing layer gives the default pair,
        // whose null Value turns into an empty list.
        List<GeometryObject> geometryObjects = _layerToGeomObjectDict.FirstOrDefault(x => x.Key.Equals(layerId)).Value;

        return geometryObjects ?? [];
    }
}
