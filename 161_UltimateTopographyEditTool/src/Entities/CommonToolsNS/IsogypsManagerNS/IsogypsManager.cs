/*
 * Caches contour data per type id for one document and creates it on first request through a
 * factory chosen by the id. Init must run first: it stores the document and starts an empty cache.
 * Calling Init again discards earlier results.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS;

using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tools;
using UltimateTopographyEditTool.Tools;
using VisualisationManagerNS;
using IsogypsDataFactoryNS;

/// <inheritdoc />
internal class IsogypsManager : IIsogypsManager
{
    private Dictionary<ElementId, IList<IsogypsData>> _dict;
    private Document _doc;

    /// <summary>
    /// This range goes to the factories, but only the topography factory reads it, as the
    /// elevations of its temporary surface's corners.
    /// </summary>
    private const int MinElevation = -10000;
    private const int MaxElevation = 10000;

    /// <inheritdoc />
    public void Init(Document document)
    {
        _doc = document;
        _dict = new Dictionary<ElementId, IList<IsogypsData>>();
    }

    /// <inheritdoc />
    public IList<IsogypsData> GetIsogypsData(ElementId typeId)
    {
        var data = GetSavedData(typeId);
        if (data == null)
        {
            // A miss means the id is not cached yet, so the Add in CreateData cannot meet a
            // duplicate key.
            data = CreateData(typeId);
        }

        return data;
    }

    private IList<IsogypsData> CreateData(ElementId typeId)
    {
        var data = GetIsogypsDataForType(typeId);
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
        // InvalidElementId selects the topography factory; any other id, valid or not, selects the
        // toposolid factory.
        if (typeId.Equals(ElementId.InvalidElementId))
        {
            return new TopographyIsogypsDataFactory();
        }

        return new ToposolidIsogypsDataFactory();
    }

    private IList<IsogypsData> GetSavedData(ElementId typeId)
    {
        // Before Init the cache is null, so an empty list is returned and GetIsogypsData hands it
        // back without calling CreateData.
        if (_dict == null) return new List<IsogypsData>();

        if (_dict.TryGetValue(typeId, out var value)) return value;

        return null;
    }
}
