/*
 * During element picking, allows topography surfaces, floors, roofs and toposolids, and accepts
 * any reference on them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;

internal sealed class ToposolidSelectionFilter : ISelectionFilter
{
    public ToposolidSelectionFilter()
    {
    }

    public bool AllowElement(Element element)
    {
        return element is TopographySurface || element is Floor || element is RoofBase || element is FootPrintRoof || element is Toposolid;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
