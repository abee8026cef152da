using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Selection filter that delegates to a Revit ElementFilter; every reference is accepted.
/// </summary>
internal sealed class ElementFilterSelection : ISelectionFilter
{
    private readonly ElementFilter elementFilter;

    public bool AllowElement(Element elem)
    {
        return elementFilter.PassesFilter(elem);
    }

    /// <summary>
    /// Always returns true, so only AllowElement limits what can be picked.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
