/*
 * Computes one bounding box per view of a Revit document and keeps it in a per-view cache. Init
 * stores the document and starts an empty cache, so it must run before GetBoundingBox. Calling
 * Init again drops every earlier result. GetBoundingBox returns the cached box for a view id, or
 * gathers that view's elements, passes them to GetElementsCommonBox and stores what comes back.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.BoundingBoxExtensionsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS;

internal class CommonBoundingBoxCalculator : ICommonBoundingBoxCalculator
{
    private Dictionary<ElementId, BoundingBoxXYZ>? _dict;
    private Document? _doc;

    public void Init(Document document)
    {
        _doc = document;
        _dict = new Dictionary<ElementId, BoundingBoxXYZ>();
    }

    public BoundingBoxXYZ? GetBoundingBox(ElementId viewId)
    {
        var bbox = GetCurent(viewId);
        if (bbox is null)
        {
            bbox = CalculateNew(viewId);
        }

        return bbox;
    }

    private BoundingBoxXYZ? CalculateNew(ElementId viewId)
    {
        var bbox = CalculateBoundingBoxForView(viewId);
        _dict!.Add(viewId, bbox);
        return bbox;
    }

    private BoundingBoxXYZ? CalculateBoundingBoxForView(ElementId viewId)
    {
        var view = _doc!.GetElement(viewId) as View;
        // Because the filter is inverted, it keeps every category except point loads.
        var excludeFilter = new ElementCategoryFilter(BuiltInCategory.OST_PointLoads, inverted: true);
        // A collector given the view id gathers only elements visible in that view, and element
        // types are dropped before filtering.
        var result = new FilteredElementCollector(_doc, viewId)
            .WhereElementIsNotElementType()
            .WherePasses(excludeFilter)
            .ToElements()
            .GetElementsCommonBox(view);
        return result;
    }

    private BoundingBoxXYZ? GetCurent(ElementId viewId)
    {
        return _dict!.TryGetValue(viewId, out var bbox) ? bbox : null;
    }
}
