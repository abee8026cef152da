/*
 * Caches contour data per element type id for one document. Init must run first. After that each
 * id is computed once, by the toposolid factory for a real type id or by the topography factory
 * for InvalidElementId, across a fixed -10000 to 10000 elevation range, and later calls return the
 * stored list.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS.IsogypsDataFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS;

internal class IsogypsManager : IIsogypsManager
{
    private Dictionary<ElementId, IList<IsogypsData>> _dict = null!;
    private Document _doc = null!;
    private const int MinElevation = -10000;
    private const int MaxElevation = 10000;

    public void Init(Document document)
    {
        _doc = document;
        _dict = new Dictionary<ElementId, IList<IsogypsData>>();
    }

    public IList<IsogypsData> GetIsogypsData(ElementId typeId)
    {
        var data= GetSavedData(typeId);
        data ??= CreateData(typeId);
        return data;
    }

    private IList<IsogypsData> CreateData(ElementId typeId)
    {
        var data= GetIsogypsDataForType(typeId);
        // This is only reached after a cache miss, so Add never sees a duplicate key. Empty
        // results are stored too and are not recomputed.
        _dict.Add(typeId, data);
        return data;
    }

    private IList<IsogypsData> GetIsogypsDataForType(ElementId typeId)
    {
        var factory = GetFactory(typeId);

        return factory.IsogypsData(_doc, typeId, MinElevation, MaxElevation);
    }

    private IIsogypsDataFactory GetFactory(ElementId typeId)
    {
        return !typeId.Equals(ElementId.InvalidElementId)
            ? new ToposolidIsogypsDataFactory()
            : new TopographyIsogypsDataFactory();
    }

    private IList<IsogypsData>? GetSavedData(ElementId typeId)
    {
        // Before Init the dictionary is null, so an empty list comes back and nothing is created
        // or cached.
        if (_dict == null!)
            return new List<IsogypsData>();

        return !_dict.TryGetValue(typeId, out var result) 
            ? null : result;
    }
}
