/*
 * Selection filter that lets the user pick only floors, roofs and footprint roofs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace DorleLin.Common.Filters
{
    public class FloorRoofSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            if ((elem is Floor) || (elem is RoofBase) || (elem is FootPrintRoof))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any reference at any position is accepted; only the element test restricts picking.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
