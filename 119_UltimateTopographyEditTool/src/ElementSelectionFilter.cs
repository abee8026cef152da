/*
 * Two Revit selection filters that decide for each element whether it can be picked, while
 * accepting every reference whatever its position; one delegates to a filter provider, the other
 * to a Revit ElementFilter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementSelectionFilter : ISelectionFilter
{
    private readonly IFilterProvider2 _filterProvider;
    private readonly IPointSelectorEventHandler _pointSelectorHandler;

    public bool AllowElement(Element element)
    {
        // The point-selection handler is called before the provider's verdict on the element is
        // returned.
        if (_pointSelectorHandler.HandlePointSelection())
        {
            _pointSelectorHandler.HandlePointSelection();
        }

        return _filterProvider.CreateFilter(element);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}

internal sealed class ElementFilterSelection : ISelectionFilter
{
    private readonly ElementFilter _filter;

    public bool AllowElement(Element element)
    {
        return _filter.PassesFilter(element);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
