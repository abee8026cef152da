/*
 * Selection filter that lets only walls be picked; every reference on an allowed element passes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

internal sealed class WallSelectionFilter : ISelectionFilter
{
  bool ISelectionFilter.AllowElement(Element elem)
  {
    return elem is Wall;
  }

  bool ISelectionFilter.AllowReference(Reference reference, XYZ position)
  {
    return true;
  }
}
