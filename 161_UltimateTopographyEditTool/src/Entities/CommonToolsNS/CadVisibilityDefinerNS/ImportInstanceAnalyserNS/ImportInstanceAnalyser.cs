/*
 * Caches, for each import instance reference, the curve geometry of that CAD import grouped by
 * graphics style id (its layer). Init must run first, because it binds the active document and
 * clears the cache. Get finds the cached entry or builds one, then returns the curves on the
 * requested layer.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.Compareres;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS.ImportInstanceAnalyserNS;

internal class ImportInstanceAnalyser : IImportInstanceAnalyser
{
    private Document _doc;
    private IList<ImportInstanceData> _data;

    /// <summary>
    /// Calling this again starts a new, empty cache.
    /// </summary>
    public void Init(UIApplication uiApplication)
    {
        _doc = uiApplication.ActiveUIDocument.Document;
        _data = new List<ImportInstanceData>();
    }

    public IList<GeometryObject> Get(Reference importInstanceReference, ElementId layerId)
    {
        ImportInstanceData importInstanceData = GetOrCreateData(importInstanceReference);

        // When the reference does not resolve to an import instance, nothing is cached, and later
        // calls try to resolve it again.
        return importInstanceData?.GetGeomObjectSOnLayer(layerId) ?? [];
    }

    private ImportInstanceData GetOrCreateData(Reference reference)
    {
        ImportInstanceData importInstanceData = GetData(reference);

        if (importInstanceData == null) importInstanceData = CreateData(reference);

        return importInstanceData;
    }

    private ImportInstanceData CreateData(Reference reference)
    {
        ImportInstanceData importInstanceData;
        ImportInstance importInstance = GetImportInstance(reference);

        if (importInstance == null) return null;

        // Nested geometry is flattened into single curves before grouping. Each graphics style id
        // becomes a dictionary key, and its value lists the curves drawn with that style.
        var geomObjectToLayerId = importInstance.get_Geometry(new Options())
            .GetTransformed(Transform.Identity)
            .SelectMany(CollectCurveGeomObjects)
            .GroupBy(x => x.GraphicsStyleId)
            .ToDictionary(x => x.Key, x => x.ToList());
        
        importInstanceData = new ImportInstanceData(reference, geomObjectToLayerId);

        _data.Add(importInstanceData);

        return importInstanceData;
    }

    private IList<GeometryObject> CollectCurveGeomObjects(GeometryObject geometryObject)
    {
        // Works through nested GeometryElement and GeometryInstance objects. It keeps curves of
        // any kind and polylines, and drops everything else, such as solids or points.
        return geometryObject switch
        {
            Arc => [geometryObject],
            Ellipse => [geometryObject],
            HermiteSpline => [geometryObject],
            Line => [geometryObject],
            NurbSpline => [geometryObject],
            Curve => [geometryObject],
            GeometryElement ge => ge.SelectMany(CollectCurveGeomObjects).ToList(),
            GeometryInstance gi => gi.GetInstanceGeometry().SelectMany(CollectCurveGeomObjects).ToList(),
            PolyLine => [geometryObject],
            _ => [],
        };
    }

    private ImportInstance GetImportInstance(Reference reference)
    {
        Element element = _doc.GetElement(reference);

        // For a link instance, the import instance is looked up in the linked document through
        // LinkedElementId. Otherwise the element itself must be the import instance.
        return element is RevitLinkInstance rvtModelLink
            ? rvtModelLink.GetLinkDocument().GetElement(reference.LinkedElementId) as ImportInstance
            : element as ImportInstance;
    }

    private ImportInstanceData GetData(Reference reference)
    {
        var referenceComparer = new UltimateTopographyEditTool.Common.Compareres.ReferenceComparer();

        // Does a linear scan of the cache, matching references with the shared comparer.
        return _data.FirstOrDefault(x => referenceComparer.Equals(x.Reference, reference));
    }
}
