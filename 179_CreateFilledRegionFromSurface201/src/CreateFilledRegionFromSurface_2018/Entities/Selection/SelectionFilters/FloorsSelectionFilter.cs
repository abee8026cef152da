/*
 * Lets the user select only Floor elements. Every reference, such as a face or edge, is refused,
 * so only whole elements can be picked.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace CreateFilledRegionFromSurface_2018.Entities.Selection.SelectionFilters
{
    public class FloorsSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is Floor;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
