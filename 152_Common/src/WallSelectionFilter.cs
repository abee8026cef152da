/*
 * Selection filter that lets the user pick only walls; AllowReference accepts every reference, so
 * element type alone decides.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Data = WallCastCreator.Data;

internal sealed class WallSelectionFilter : ISelectionFilter
{
    public bool AllowElement(Element elem)
    {
        if (elem is Autodesk.Revit.DB.Wall) { return true; }
        return false;
    }
    public bool AllowReference(Reference reference, XYZ position)        
    {
        return true;
    }
}
