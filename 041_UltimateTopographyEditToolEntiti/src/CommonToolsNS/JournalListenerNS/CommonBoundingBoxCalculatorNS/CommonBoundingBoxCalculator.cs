/*
 * Returns a bounding box per view that encloses the view's non-type elements other than
 * topography. It computes the box on first request and caches it by view id until the next Init.
 * Init must run first, because it supplies the document and creates the cache; calling
 * GetBoundingBox before Init dereferences a null dictionary.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.BoundingBoxExtensionsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS;

internal class CommonBoundingBoxCalculator : ICommonBoundingBoxCalculator
{
    private Dictionary<ElementId, BoundingBoxXYZ> _dict;

    private Document _doc;

    public void Init(Document document)
    {
        _doc = document;
        // A fresh dictionary on each Init drops every box cached for the previous document.
        _dict = new Dictionary<ElementId, BoundingBoxXYZ>();
    }

    public BoundingBoxXYZ GetBoundingBox(ElementId viewId)
    {
        BoundingBoxXYZ bb = GetCurent(viewId);
        if (bb is null)
        {
            bb = CalculateNew(viewId);
        }

        return bb;
    }

    private BoundingBoxXYZ CalculateNew(ElementId viewId)
    {
        BoundingBoxXYZ bb = CalculateBoundingBoxForView(viewId);
        _dict.Add(viewId, bb);
        return bb;
    }

    private BoundingBoxXYZ CalculateBoundingBoxForView(ElementId viewId)
    {
        View? view = _doc.GetElement(viewId) as View;
        ElementCategoryFilter elementCategory =
            new ElementCategoryFilter(BuiltInCategory.OST_Topography, true);
        return new FilteredElementCollector(_doc, viewId) // in this view active
            .WhereElementIsNotElementType()
            .WherePasses(elementCategory)
            .ToElements()
            .GetElementsCommonBox(view)!;
    }

    private BoundingBoxXYZ? GetCurent(ElementId viewId)
    {
        if (!_dict.TryGetValue(viewId, out BoundingBoxXYZ bb))
        {
            return null;
        }

        return bb;
    }
}
