using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CategorySelectionFilter : ISelectionFilter
{
    private readonly ElementCategoryFilter _elementCategoryFilter;

    public CategorySelectionFilter()
    {
        // Built-in category id; only elements of this category pass. Null elements are rejected.
        _elementCategoryFilter = new ElementCategoryFilter(new ElementId(-2000055L));
    }
    
    public bool AllowElement(Element elem)
    {
        return elem is not null && _elementCategoryFilter.PassesFilter(elem);
    }

    public bool AllowReference(Reference reference, global::Autodesk.Revit.DB.XYZ position)
    {
        return true;
    }
}
