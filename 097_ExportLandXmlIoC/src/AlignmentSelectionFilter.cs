/*
 * Lets a Revit pick accept only elements that pass the filter fetched once from the provider at
 * construction; every reference on an accepted element is allowed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

internal sealed class AlignmentSelectionFilter : ISelectionFilter
{
    private readonly ElementFilter _filter;

    public AlignmentSelectionFilter(SelectionFilterProvider filterProvider)
    {
        _filter = filterProvider.GetFilter();
    }

    public bool AllowElement(Element elem)
    {
        return _filter.PassesFilter(elem);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
