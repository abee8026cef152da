/*
 * Restricts interactive Revit picking to floors and roofs, passing each candidate element through
 * AllowElement.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;


namespace MatchSlope.Common
{
    public class FloorRoofSelectionFilter : ISelectionFilter
    {
        public FloorRoofSelectionFilter()
        {
        }

        public bool AllowElement(Element elem)
        {
            return elem is Floor || elem is RoofBase;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Every reference passes, so only AllowElement narrows what can be picked.
            return true;
        }
    }
}
