/*
 * Selection filter that lets a topography element through only when the filters factory reports a
 * define-slope element for it, and accepts every non-topography element.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters
{
    internal class MatchReferenceTopoSelectionFilter : ISelectionFilter
    {
        private readonly IFiltersFactory _filtersFactory;

        public MatchReferenceTopoSelectionFilter(IFiltersFactory filtersFactory)
        {
            _filtersFactory = filtersFactory;
        }

        public bool AllowElement(Element elem)
        {
            if ((_filtersFactory.IsTopoElement(elem)))
            {
                return _filtersFactory.HasDefineSlopeElement(elem);
            }

            return true;
        }

        /// <summary>
        /// This always returns false, so no reference passes, whatever the element check allows.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
