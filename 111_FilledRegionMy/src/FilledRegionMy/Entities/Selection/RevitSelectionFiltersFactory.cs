/*
 * Creates the selection filter that limits selection and picking to floor elements; each call
 * returns a new filter.
 */
using Autodesk.Revit.UI.Selection;
using FilledRegionMy.Entities.Selection.SelectionFilters;

namespace FilledRegionMy.Entities.Selection
{
    public class RevitSelectionFiltersFactory : ISelectionFiltersFactory
    {
        public RevitSelectionFiltersFactory()
        {
        }

        public ISelectionFilter CreateFloorsSelectionFilter()
        {
            return new FloorsSelectionFilter();
        }
    }
}
