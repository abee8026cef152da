/*
 * Revit picking filter that accepts every element. A reference is accepted only when its element
 * passes a filter that the factory builds once at construction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

internal sealed partial class ElementSelectionFilter : ISelectionFilter
{
    private readonly ElementFilter _filter;
    private readonly Document _document;

    public ElementSelectionFilter(UIApplication application, ISelectionFilterFactory factory)
    {
        _filter = factory.CreateElementFilter();
        // The document of whichever UI document is active when the filter is built.
        _document = application.ActiveUIDocument.Document;
    }

    public bool AllowElement(Element element)
    {
        return true;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        Element element = GetElement(reference);
        return _filter.PassesFilter(element);
    }
}
