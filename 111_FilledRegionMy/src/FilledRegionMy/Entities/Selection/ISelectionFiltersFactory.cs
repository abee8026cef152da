/*
 * Supplies the Revit ISelectionFilter used when picking floors.
 */
using Autodesk.Revit.UI.Selection;

namespace FilledRegionMy.Entities.Selection
{
    public interface ISelectionFiltersFactory
    {
        ISelectionFilter CreateFloorsSelectionFilter();
    }
}
