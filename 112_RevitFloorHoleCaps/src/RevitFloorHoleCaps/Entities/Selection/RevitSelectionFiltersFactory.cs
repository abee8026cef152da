/*
 * Hands out the selection filters used when picking floors: plain floors and roofs, the same check
 * applied through linked models, or a fixed set of element ids.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using RevitFloorHoleCaps.Entities.Selection.SelectionFilters;

namespace RevitFloorHoleCaps.Entities.Selection
{
    public class RevitSelectionFiltersFactory : ISelectionFiltersFactory
    {
        public ISelectionFilter CreateFloorsSelectionFilter()
        {
            return new FloorsSelectionFilter();
        }

        public ISelectionFilter CreateFloorsSelectionFilterIncludeLinks()
        {
            // Wraps the floor filter so the same check can apply to elements inside links.
            return new LinkedElementSelectionFilter(new FloorsSelectionFilter());
        }

        public ISelectionFilter CreateSelectionFilterForPredefinedElements(IEnumerable<ElementId> ids)
        {
            return new ListOfElementsSelectionFilter(ids);
        }
    }
}
