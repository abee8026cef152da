/*
 * Selection filter that lets picks reach into linked models: any RevitLinkInstance passes as an
 * element, and a reference into a link passes only when the linked element passes the provider's
 * filter and IsAllowedReference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

internal sealed partial class LinkAwareSelectionFilter : ISelectionFilter
{
    private readonly ISelectionFilterProvider _filterProvider;
    private Document _document;

    internal LinkAwareSelectionFilter(ISelectionFilterProvider filterProvider)
    {
        _filterProvider = filterProvider;
    }

    public bool AllowElement(Element elem)
    {
        // AllowElement must run before AllowReference, because it records the document that
        // AllowReference resolves references against.
        _document = elem.Document;
        if (elem is RevitLinkInstance)
        {
            return true;
        }

        // A fresh filter is created from the provider on every call.
        return _filterProvider.CreateFilter().AllowElement(elem);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        Element element = _document.GetElement(reference);
        if (!(element is RevitLinkInstance linkInstance))
        {
            return IsAllowedReference(reference, element);
        }

        Element linkedElement = linkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
        // A linked id that the link document cannot resolve is refused.
        if (linkedElement == null)
        {
            return false;
        }

        return _filterProvider.CreateFilter().AllowElement(linkedElement) && IsAllowedReference(reference, linkedElement);
    }
}
