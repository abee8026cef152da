/*
 * A selection filter that lets the user pick either host elements or elements inside linked
 * models, applying the wrapped filter to the real element in both cases. AllowElement records the
 * host document and the document to look linked ids up in, and AllowReference relies on the values
 * left by the latest AllowElement call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

sealed class LinkedElementSelectionFilter : ISelectionFilter
{
    private ISelectionFilter innerFilterField;
    private Document linkDocumentField;
    private Document hostDocumentField;

    public LinkedElementSelectionFilter(ISelectionFilter innerFilter)
    {
        innerFilterField = innerFilter;
    }

    public bool AllowElement(Element elem)
    {
        hostDocumentField = elem.Document;

        if (elem is RevitLinkInstance revitLinkInstance)
        {
            // A link instance is always accepted at the element stage, which leaves the choice to
            // AllowReference, where the linked element itself is known.
            this.linkDocumentField = revitLinkInstance.GetLinkDocument();
            return true;
        }

        bool result = this.innerFilterField.AllowElement(elem);

        // For an ordinary element, the lookup document is set to that element's own document.
        linkDocumentField = elem.Document;

        return result;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        Element element = this.hostDocumentField.GetElement(reference);
        if (!(element is RevitLinkInstance))
        {
            // Any reference that is not a link instance is accepted here, because such elements
            // were already filtered in AllowElement.
            return true;
        }

        // LinkedElementId is valid only inside the linked model, so the lookup must use the link
        // document rather than the host.
        Element geometryObject = this.linkDocumentField.GetElement(reference.LinkedElementId);

        return this.innerFilterField.AllowElement(geometryObject);
    }
}
