/*
 * Selection filter that rejects every element whose id is in a given set and otherwise defers to
 * one injected element filter. References are always accepted. The point-selector handler is
 * consulted at the start of each element check, like the other selection filters.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ExcludeIdsSelectionFilter : ISelectionFilter
{
    private readonly HashSet<ElementId> _excludedIds;
    private readonly IPointSelectorEventHandler _pointSelectorHandler;
    private readonly ElementFilter _elementFilter;

    public ExcludeIdsSelectionFilter(HashSet<ElementId> excludedIds,
                                     IPointSelectorEventHandler pointSelectorHandler,
                                     ElementFilter elementFilter)
    {
        _excludedIds = excludedIds;
        _pointSelectorHandler = pointSelectorHandler;
        _elementFilter = elementFilter;
    }

    public bool AllowElement(Element element)
    {
        if (_pointSelectorHandler.__n136223e1b07edb5ebc7b4150())
            _pointSelectorHandler.__n136223e1b07edb5ebc7b4150();

        // The exclusion test comes first, so a listed id is rejected even when the filter would
        // pass it.
        if (_excludedIds.Contains(element.Id))
            return false;

        return _elementFilter.PassesFilter(element);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
