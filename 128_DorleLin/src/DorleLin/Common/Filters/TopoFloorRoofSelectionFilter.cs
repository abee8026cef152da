/*
 * Selection filter that accepts topography surfaces, floors, roofs and footprint roofs, combining
 * the element tests of the floor/roof and topo filters; AllowReference accepts every reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace DorleLin.Common.Filters
{
    public class TopoFloorRoofSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return (elem is Autodesk.Revit.DB.Architecture.TopographySurface)
                || (elem is Floor) 
                || (elem is RoofBase) 
                || (elem is FootPrintRoof);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
