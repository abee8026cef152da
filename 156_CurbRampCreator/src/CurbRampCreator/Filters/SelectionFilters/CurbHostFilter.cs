using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using CurbRampCreator.Main.Selection.ManualSelection.Entities.FiltersFactory;

namespace CurbRampCreator.Filters.SelectionFilters
{
    /// <summary>
    /// The first pick of the auto modes: any curb host (floor or roof), anywhere on it.
    /// </summary>
    public class CurbHostFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return CommonFilters.HostFilter.PassesFilter(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
