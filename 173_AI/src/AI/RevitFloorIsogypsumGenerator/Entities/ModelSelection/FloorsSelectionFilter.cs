/*
 * Lets a user pick only Floor elements during interactive selection, never sub-element references
 * such as faces or edges.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;


namespace AI.RevitFloorIsogypsumGenerator.Entities.ModelSelection
{
    public class FloorsSelectionFilter : ISelectionFilter
    {
        public FloorsSelectionFilter() { }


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
