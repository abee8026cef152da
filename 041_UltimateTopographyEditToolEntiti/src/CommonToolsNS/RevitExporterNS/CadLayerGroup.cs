/*
 * Collects the geometry of one CAD layer and splits it into per-view groups that create or hide
 * elements in the host document. Either constructor sets the layer id and a name read from the
 * instance document's graphics style, then groups its input by view id into CadViewGroup objects.
 * The first constructor works from already collected CadGeomElement items. The second takes
 * visibility results and fetches the layer's geometry through an analyser resolved from the IoC
 * container.
 */
using System.Diagnostics.CodeAnalysis;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS.ImportInstanceAnalyserNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;

internal class CadLayerGroup
{
    [SuppressMessage("Design", "CA1024:Используйте свойства, когда это уместно")]
    public ElementId LayerId { get; }
    public IList<CadViewGroup> Views { get; }
    private readonly IImportInstanceAnalyser _importInstanceAnalyser;
    public string Name { get; }
    public bool IsSelected { get; set; } = false;

    public CadLayerGroup(IGrouping<ElementId, CadGeomElement> group, Document instanceDoc, Document hostDoc, Transform transform)
    {
        LayerId = group.Key;
        // Name is empty when the layer id does not resolve to a GraphicsStyle.
        Name = (instanceDoc.GetElement(LayerId) as GraphicsStyle)?.GraphicsStyleCategory.Name ?? string.Empty;
        var listGeomObjects = group.ToList();
        Views = listGeomObjects
            .GroupBy(x => x.ViewId)
            .Select(s => new CadViewGroup(s, hostDoc, transform))
            .ToList();
    }

    public CadLayerGroup(IGrouping<Reference, VisibilityResult> group, Document instanceDoc, Document hostDoc, Transform transform, Reference importInstanceReference)
    {
        _importInstanceAnalyser = IoCContainer.ResolveMain<IImportInstanceAnalyser>();
        // When the reference points into a linked element, the linked id is taken as the layer;
        // otherwise the reference's own element id is used.
        LayerId = group.Key.LinkedElementId.Equals(ElementId.InvalidElementId) ? group.Key.ElementId : group.Key.LinkedElementId;
        Name = (instanceDoc.GetElement(LayerId) as GraphicsStyle)?.GraphicsStyleCategory.Name ?? string.Empty;
        // This one geometry list is handed to every view group built below, so each view gets the
        // same layer geometry.
        var geomObjects = GetGeomObjects(importInstanceReference, LayerId);
        var listGeomObjects = group.ToList();
        Views = listGeomObjects
            .GroupBy(x => x.View.Id)
            .Select(s => new CadViewGroup(s, geomObjects, transform, hostDoc))
            .ToList();
    }

    private IList<GeometryObject> GetGeomObjects(Reference importInstanceReference, ElementId layerId) =>     
        _importInstanceAnalyser.Get(importInstanceReference, LayerId);

    /// <summary>
    /// Matches view groups by view id and flattens their geometry; the result is an empty list when
    /// no group matches the view.
    /// </summary>
    public IList<GeometryObject> CollectGeomObjectByView(View view) => Views
        .Where(x => x.ViewId.Equals(view.Id))
        .SelectMany(x => x.GeomObjElements)
        .Select(s => s.GeometryObject)
        .ToList();
  
    /// <summary>
    /// Delegates to each view group, which in turn delegates to each of its wrapped elements.
    /// </summary>
    public void CreateElements()
    {
        foreach (var geomView in Views)
            geomView.CreateElements();
    }
    public void HideElements()
    {
        foreach (var geomView in Views)
            geomView.HideElements();
    }
}
