/*
 * Lets the user pick floors, roofs or toposolids while rejecting any element whose id is in the
 * given exclusion list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using MatchSlope.Common;

internal sealed class ElementExclusionFilter : ISelectionFilter
{
    private List<ElementId> excludedIds;

    public ElementExclusionFilter(List<ElementId> excludedIds)
    {
        this.excludedIds = excludedIds;
    }

    public bool AllowElement(Element elem)
    {
        // The exclusion list is checked first, and only elements not in it reach the type filter.
        return !excludedIds.Any(id => elem.Id.Equals(id)) && new FloorRoofToposolidSelectionFilter().AllowElement(elem);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
