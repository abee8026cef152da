/*
 * Supplies the element check and the selection filter for ramp hosts. IsAllowed accepts an element
 * only if its category is roof soffits, floors or toposolids, while CreateSelectionFilter hands
 * picking over to a HostSurfaceSelectionFilter built from the UI document and the context.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;

/// <summary>
/// Allows roof soffits, floors and toposolids; the second argument keeps the category filter uninverted.
/// </summary>
internal class FilterProvider : ISelectionFilterFactory
{
    private ElementFilter _mixedFilter =
        new ElementMulticategoryFilter(new List<BuiltInCategory>
            {
                BuiltInCategory.OST_RoofSoffit,
                BuiltInCategory.OST_Floors,
                BuiltInCategory.OST_Toposolid
            }
            , false);

    public ISelectionFilter CreateSelectionFilter(
        UIDocument uiDocument, IRampCreationContext context)
    {
        return new HostSurfaceSelectionFilter(uiDocument, context);
    }

    public bool IsAllowed(Element element)
    {
        return _mixedFilter.PassesFilter(element);
    }
}
