/*
 * Holds the geometry shown on one view and wraps each object, moved into host coordinates by a
 * transform, in a GeomObjectElement bound to the host document and that view. CreateElements and
 * HideElements pass the call on to every wrapped element.
 */
using System.Diagnostics.CodeAnalysis;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;

internal class CadViewGroup
{
    [SuppressMessage("Design", "CA1024:Используйте свойства, когда это уместно")]
    public ElementId ViewId { get; }
    public IList<GeomObjectElement> GeomObjElements { get; }

    public CadViewGroup(IGrouping<ElementId, CadGeomElement> group, Document hostDoc, Transform transform)
    {
        ViewId = group.Key;
        var items = group.ToList();

        // The view is looked up from the group key for each item, so every element in this group
        // is bound to the same view.
        GeomObjElements = items
            .Select(x => x.GeomObject)
            .Select(s => TransformGeomObject(s, transform))
            .Select(s => new GeomObjectElement(hostDoc, s, hostDoc.GetElement(ViewId) as View))
            .ToList();
    }

    public CadViewGroup(IGrouping<ElementId, VisibilityResult> group, Document hostDoc, Transform transform)
    {
        ViewId = group.Key;
    }


    /// <summary>
    /// Unlike the first constructor, geometry comes from the passed list rather than the group
    /// items; the group only supplies the view id.
    /// </summary>
    public CadViewGroup(IGrouping<ElementId, VisibilityResult> group, IList<GeometryObject> geomObjects, Transform transform, Document hostDoc)
    {
        ViewId = group.Key;
        var view = hostDoc.GetElement(ViewId) as View;
        GeomObjElements = geomObjects
            .Select(s => TransformGeomObject(s, transform))
            .Select(s => new GeomObjectElement(hostDoc, s, view!))
            .ToList();
    }

    /// <summary>
    /// Curves get a transformed copy and polylines a transformed polyline; any other geometry type
    /// yields null.
    /// </summary>
    private GeometryObject? TransformGeomObject(GeometryObject geomObject, Transform transform) => geomObject switch
    {
        Curve curve => curve.CreateTransformed(transform),
        PolyLine polyLine => polyLine.GetTransformed(transform),
        _ => null
    };

    public void CreateElements()
    {
        foreach (var element in GeomObjElements)
            element.CreateElement();
    }

    public void HideElements()
    {
        foreach (var element in GeomObjElements)
            element.HideElement();
    }
}
