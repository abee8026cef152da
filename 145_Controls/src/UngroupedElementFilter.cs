/*
 * Selection filter that accepts an element only when the factory allows it,
 * AdditionalShapeGeneratorElement returns false for it, and it belongs to no group. It accepts
 * every reference.
 */
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class UngroupedElementFilter : ISelectionFilter
{
    private readonly ISelectionFilterFactory _CustomSelectionFilter;
    public UngroupedElementFilter(ISelectionFilterFactory customSelectionFilter)
    {                    
        _CustomSelectionFilter = customSelectionFilter;
    }

    public bool AllowElement(Element element)
    {
        // Because && short-circuits, the ungrouped test (GroupId equal to InvalidElementId) runs
        // only after both factory tests pass.
        return _CustomSelectionFilter.CanSelect(element) && !_CustomSelectionFilter.AdditionalShapeGeneratorElement(element) && element.GroupId.Equals(ElementId.InvalidElementId);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;          
    }
}
