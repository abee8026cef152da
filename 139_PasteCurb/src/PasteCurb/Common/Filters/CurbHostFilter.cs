/*
 * Selection filter that lets the user pick only elements passing the host filter; any reference on
 * those elements is accepted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace PasteCurb.Common.Filters
{
    public class CurbHostFilter : ISelectionFilter
    {
        public CurbHostFilter()
        {
        }

        public bool AllowElement(Element elem)
        {
            return FiltersFactory.GetHostFilter().PassesFilter(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
