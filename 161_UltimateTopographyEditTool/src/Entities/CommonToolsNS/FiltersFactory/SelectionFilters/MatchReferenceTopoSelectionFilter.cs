/*
 * Lets the user pick any element, except that a topography element passes only when it has a
 * slope-defining element; every reference is accepted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

internal class MatchReferenceTopoSelectionFilter : ISelectionFilter
{
    private readonly IFiltersFactory _filtersFactory;

    public MatchReferenceTopoSelectionFilter(IFiltersFactory filtersFactory)
    {
        _filtersFactory = filtersFactory;
    }

    public bool AllowElement(Element elem)
    {
        if (_filtersFactory.IsTopoElement(elem))
        {
            return _filtersFactory.HasDefineSlopeElement(elem);
        }
        else
        {
            // Elements that are not topography skip the slope check and are always allowed.
            return true;
        }
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
