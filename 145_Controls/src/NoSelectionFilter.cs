using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Rejects every element and reference, so nothing can be picked while this filter is active.
/// </summary>
internal sealed class NoSelectionFilter : ISelectionFilter
{
    private readonly IPointDragHandler progressBar;
    public bool AllowElement(Element element)
    {
        if (progressBar != null && progressBar.EndDrag())
        {
            progressBar.EndDrag();
        }
        return false;
    }
    public bool AllowReference(Reference reference, XYZ position)
    {
        return false;
    }
}
