using Autodesk.Revit.UI.Selection;

namespace FilledRegionMy.Entities.Selection
{
    /// <summary>
    /// Provides selection filters.
    /// </summary>
    public interface ISelectionFiltersFactory
    {
        /// <summary>
        /// Builds a filter that lets only floors be picked.
        /// </summary>
        ISelectionFilter CreateFloorsSelectionFilter();
    }
}
