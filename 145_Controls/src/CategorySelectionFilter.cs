using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Only lets through elements of a single built-in category; every reference is accepted.
/// </summary>
internal sealed class CategorySelectionFilter : ISelectionFilter
{
    private readonly ElementCategoryFilter categoryFilter;
    public CategorySelectionFilter()
    {
        this.categoryFilter = new ElementCategoryFilter((BuiltInCategory)(-2000055));
    }

    public bool AllowElement(Element elem)
    {
        // A null element is rejected before the filter runs.
        return elem is not null && categoryFilter.PassesFilter(elem);
    }

    public bool AllowReference(Reference elem, XYZ _2) => true;
}
