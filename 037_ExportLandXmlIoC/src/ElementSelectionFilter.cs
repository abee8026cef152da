namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

/// <summary>
/// Picking filter that tests whole elements against a filter built once at construction; references
/// are never restricted.
/// </summary>
internal sealed class ElementSelectionFilter
    : ISelectionFilter
{
    private readonly ElementFilter _builtFilter;

    public ElementSelectionFilter(ElementFilterProvider selectFilter)
    {
        // Built once here, so changes to the provider after construction do not affect this
        // filter.
        _builtFilter = selectFilter.CreateElementFilter();
    }

    public bool AllowElement(Element element)
    {
        return _builtFilter.PassesFilter(element);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
