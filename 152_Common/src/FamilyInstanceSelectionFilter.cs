/*
 * Lets a Revit pick accept only family instances, while every reference is allowed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

internal sealed class FamilyInstanceSelectionFilter : ISelectionFilter
{
    public bool AllowElement(Element elem) { return elem is FamilyInstance; }
    public bool AllowReference(Reference reference, XYZ position) { return true; }
}
