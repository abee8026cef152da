/*
 * Lets a pick accept only elements in the Generic Annotation category and rejects a null element.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters
{
    internal class TemporaryPointsSelectionFilter : ISelectionFilter
    {
        private readonly ElementCategoryFilter _workPlaneFilter;

        public TemporaryPointsSelectionFilter()
        {
            _workPlaneFilter = new ElementCategoryFilter(BuiltInCategory.OST_GenericAnnotation);
        }

        public bool AllowElement(Element elem)
        {
            if (elem is null) return false;

            return _workPlaneFilter.PassesFilter(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Always true, so references are never filtered out here.
            return true;
        }
    }
}
