using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class MarkedElementSelectionFilter : ISelectionFilter
{
    private readonly IMarkable _markFilter;
    private readonly IElementDataWriter _eFilter;
    private int testCount;

    /// <summary>
    /// Allows elements that are marked or that are valid for cut/join to the field.
    /// </summary>
    public bool AllowElement(Element elem)
    {
        testCount++;
        return _markFilter.IsMarked(elem) || _eFilter.IsValidForCutJoinToField(elem);
    }

    public bool AllowReference(Reference reference, global::Autodesk.Revit.DB.XYZ position)
    {
        return true;
    }
}
