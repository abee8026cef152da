/*
 * Selection filter that admits only topography surfaces; AllowReference puts no limit on
 * references or pick positions.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace DorleLin.Common.Filters
{
    public class TopoSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return (elem is Autodesk.Revit.DB.Architecture.TopographySurface);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
