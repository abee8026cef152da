using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Accepts an element if it is either marked or styled.
/// </summary>
internal sealed class MarkedElementFilter : ISelectionFilter
{
    private readonly IElementMarker elementMarker;
    private readonly IElementStyler elementStyler;
    private int count;
    public bool AllowElement(Element elem)
    {
        // Counts how many times the selection tool asks about an element.
        count++;
        return elementMarker.IsMarked(elem) || elementStyler.HasStyle(elem);
    }

    public bool AllowReference(Reference result, XYZ xyz) => true;
}
