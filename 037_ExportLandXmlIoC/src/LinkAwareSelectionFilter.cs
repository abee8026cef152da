/*
 * Lets the user pick either host elements that pass the provider's filter or elements inside Revit
 * links. AllowElement admits every link instance and records the element's document.
 * AllowReference then uses that document to resolve the link and tests the linked element against
 * the same filter.
 */
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

internal sealed class LinkAwareSelectionFilter
    : ISelectionFilter
{
    private readonly SelectionFilterProvider _selectFilter;
    private Document _revitDocument;

    internal LinkAwareSelectionFilter(SelectionFilterProvider selectFilter)
    {
        _selectFilter = selectFilter;
    }

    public bool AllowElement(Element elem)
    {
        _revitDocument = elem.Document;

        if (elem is RevitLinkInstance)
            return true;

        return _selectFilter.CreateElementFilter().PassesFilter(elem);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        // Relies on AllowElement having run first to set _revitDocument. References that are not
        // on a link instance pass without filtering.
        RevitLinkInstance revitLinkInstance = _revitDocument.GetElement(reference) as RevitLinkInstance;
        if (revitLinkInstance == null)
            return true;

        Element linkedElement = revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
        if (linkedElement == null)
            return false;

        return _selectFilter.CreateElementFilter().PassesFilter(linkedElement);
    }
}
