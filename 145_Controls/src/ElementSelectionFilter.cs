using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Selection filter that first updates drag handling, then defers the decision to the filter
/// provider.
/// </summary>
internal sealed class ElementSelectionFilter : ISelectionFilter
{
    private readonly IFilterProvider filterProvider;
    private readonly IPointDragHandler dragHandler;

    public bool AllowElement(Element elem)
    {
        // The drag handler is queried before each element test, so a pending drag is serviced
        // during picking.
        if (dragHandler.__n3c12f3c149e9ff86845b83da())
        {
            dragHandler.__n3c12f3c149e9ff86845b83da();
        }
        return filterProvider.__n8202b13d4dca9fc8e74b9735(elem);
    }

    /// <summary>
    /// Always returns true, so only AllowElement limits what can be picked.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
