/*
 * Accepts in a Revit pick only elements whose id is in the given list, using a linear list search,
 * and rejects all reference picks.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace UltimateTopographyEditTool.Entities.CommonTools.FiltersFactory.SelectionFilters;

internal class ByIdSelectionFilter : ISelectionFilter
{
    private readonly IList<ElementId> _ids;

    public ByIdSelectionFilter(IList<ElementId> ids) => _ids = ids;

    public bool AllowElement(Element elem) => _ids.Contains(elem.Id);

    public bool AllowReference(Reference reference, XYZ position) => false;
}
