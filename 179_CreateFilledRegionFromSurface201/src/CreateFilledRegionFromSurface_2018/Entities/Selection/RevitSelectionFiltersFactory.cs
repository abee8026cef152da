/*
 * Supplies the selection filter that admits floors, creating a new FloorsSelectionFilter on each
 * call.
 */
using Autodesk.Revit.UI.Selection;
using CreateFilledRegionFromSurface_2018.Entities.Selection.SelectionFilters;

namespace CreateFilledRegionFromSurface_2018.Entities.Selection
{
    public class RevitSelectionFiltersFactory : ISelectionFiltersFactory
    {
        public ISelectionFilter CreateFloorsSelectionFilter()
        {
            return new FloorsSelectionFilter();
        }
    }
}
