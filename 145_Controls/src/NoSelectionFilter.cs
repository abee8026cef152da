using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

/// <summary>
/// Rejects every element and reference, so nothing can be picked while this filter is active.
/// </summary>
internal sealed class NoSelectionFilter : ISelectionFilter
{
    private readonly IPointDragHandler progressBar;
    public bool AllowElement(Element element)
    {
        if (progressBar.EndDrag())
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
