using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace RevitFloorHoleCaps.Entities.Selection
{
    /// <summary>
    /// The pick filters: floors, floors in the model or its links, and a given set of elements.
    /// </summary>
    public interface ISelectionFiltersFactory
    {
        ISelectionFilter CreateFloorsSelectionFilter();

        ISelectionFilter CreateFloorsSelectionFilterIncludeLinks();

        ISelectionFilter CreateSelectionFilterForPredefinedElements(IEnumerable<ElementId> ids);
    }
}
