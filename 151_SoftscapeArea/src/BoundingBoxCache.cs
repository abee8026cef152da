/*
 * Memoizes, per element id, the combined bounding box of the elements collected in that id's view,
 * leaving out the import object styles category. Reset must run before GetBoundingBox, because it
 * sets the document and creates the map. Calling Reset again drops every cached box.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class BoundingBoxCache {
    private Dictionary<ElementId, BoundingBoxXYZ> _dictionary;
    private Document _doc;

    public BoundingBoxCache()
    { }

    public void Reset(Document document)
    {
        _doc = document;
        _dictionary = new Dictionary<ElementId, BoundingBoxXYZ>();
    }

    public BoundingBoxXYZ GetBoundingBox(ElementId id)
    {
        // A null box is never stored, so ids without a box are recomputed on every call.
        return TryGetFromDictionary(id) ?? Add(id);
    }
    
    private BoundingBoxXYZ Add(ElementId id)
    {
        var bounds = GetUnionBox(id);
        if (bounds != null) _dictionary.Add(id, bounds);
        return bounds;
    }
    
    private BoundingBoxXYZ GetUnionBox(ElementId id)
    {
        var view = _doc.GetElement(id) as Autodesk.Revit.DB.View;
        // The true argument inverts the filter, so it keeps every element except this category.
        var filter = new ElementCategoryFilter(BuiltInCategory.OST_ImportObjectStyles, true);
        var elems = new FilteredElementCollector(_doc, id)
            .WhereElementIsNotElementType()
            .WherePasses(filter).ToElements();
        return RevitGeometryExtensions.GetCombinedBoundingBoxInView(elems, view);
    }

    private BoundingBoxXYZ TryGetFromDictionary(ElementId id)
    {
        return _dictionary.TryGetValue(id, out var bounds) ? bounds : null;
    }
}
