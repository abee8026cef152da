using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

/// <summary>
/// Accepts only elements whose id appears in the given list, and accepts every reference. Contains
/// on the IList checks the list entry by entry.
/// </summary>
internal class ByIdSelectionFilter : ISelectionFilter
{
    private readonly IList<ElementId> _ids;

    public ByIdSelectionFilter(IList<ElementId> ids) => _ids = ids;

    public bool AllowElement(Element elem) => _ids.Contains(elem.Id);

    public bool AllowReference(Reference reference, XYZ position) => true;
}
