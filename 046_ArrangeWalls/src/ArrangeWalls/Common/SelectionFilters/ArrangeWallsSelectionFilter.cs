/*
 * Lets the user pick only elements that pass the given ElementFilter; a null filter rejects every
 * element, and every reference is accepted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace ArrangeWalls.Common.SelectionFilters
{
    public class ArrangeWallsSelectionFilter : ISelectionFilter
    {
        private ElementFilter filter;

        public ArrangeWallsSelectionFilter(ElementFilter elementFilter)
        {
            filter = elementFilter;
        }

        public bool AllowElement(Element element)
        {
            return filter?.PassesFilter(element) == true;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
