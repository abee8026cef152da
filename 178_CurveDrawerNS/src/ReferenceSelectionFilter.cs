using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The filter of the drawer's own pick: any element, at a reference that the factory supports in
/// the element's document and its active view.
/// </summary>
internal sealed class ReferenceSelectionFilter : ISelectionFilter
{
    private readonly SelectionFilterFactory factory;
    private Document document;

    public ReferenceSelectionFilter(SelectionFilterFactory factory)
    {
        this.factory = factory;
    }

    public bool AllowElement(Element elem)
    {
        document = elem.Document;
        return true;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return document != null && factory.IsSupportedReference(document, reference, document.ActiveView);
    }
}
