/*
 * Allows picking only elements whose ids were supplied up front; references to sub-elements are
 * always refused.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace RevitFloorHoleCaps.Entities.Selection.SelectionFilters
{
    public class ListOfElementsSelectionFilter : ISelectionFilter
    {
        private readonly HashSet<ElementId> _allowedElements;

        public ListOfElementsSelectionFilter(IEnumerable<ElementId> elementIds)
        {
            // The ids are copied into a hash set, so duplicates collapse and each AllowElement
            // check is a single set lookup.
            _allowedElements = new HashSet<ElementId>(elementIds);
        }


        public bool AllowElement(Element elem)
        {
            return _allowedElements.Contains(elem.Id);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
