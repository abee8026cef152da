/*
 * Revit pick filter that passes an element only when the filter service allows it and it is
 * selectable. Every reference passes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

internal sealed partial class ElementSelectionFilter : ISelectionFilter
{
    private readonly ElementFilter2 _service;
    private readonly ElementCache _pickService;
    public bool AllowElement(Element x)
        => _service.Allows(x)
        && IsSelectable(x);
    public bool AllowReference(Autodesk.Revit.DB.Reference x, XYZ y)
        => true;
}
