using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace AI.RevitFloorIsogypsumGenerator.Entities.ModelSelection
{
    /// <summary>
    /// Lets floors and roofs be picked, the hosts contours are made on; references are refused.
    /// </summary>
    public class FloorOrRoofSelectionFilter : ISelectionFilter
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
