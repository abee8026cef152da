/*
 * Lets a pick accept whole Floor or RoofBase elements and rejects every sub-element reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;

namespace RevitFloorHoleCaps.Entities.Selection.SelectionFilters
{
    public class FloorsSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is Floor || elem is RoofBase;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
