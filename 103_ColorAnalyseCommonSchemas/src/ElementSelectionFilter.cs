/*
 * Limits Revit picks to references whose element passes a filter from the provider, and resolves
 * picks inside loaded linked models to the linked element before testing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace ColorAnalyseCommonSchemas.Entities.SelectionFiltersNS;

internal sealed class ElementSelectionFilter:ISelectionFilter
{
    /// <summary>
    /// Created once in the constructor; the same filter instance judges every pick.
    /// </summary>
    private readonly ElementFilter _filter;
    private readonly Document _doc;

    public ElementSelectionFilter(Autodesk.Revit.UI.UIApplication uiApplication, ISelectionFilterProvider filterProvider)
    {
        _filter = filterProvider.CreateFilter();
        _doc = uiApplication.ActiveUIDocument.Document;
    }

    public bool AllowElement(Element elem)
    {
        // Lets every element through, so the whole decision is made in AllowReference, where link
        // references can be resolved.
        return true;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        Element rootElem = GetElementFromReference(reference);
        return _filter.PassesFilter(rootElem);
    }

    private Element GetElementFromReference(Reference reference)
    {
        Element rootElem = _doc.GetElement(reference);

        RevitLinkInstance rli = rootElem as RevitLinkInstance;
        if (rli == null)
            return rootElem;

        Document linkedDoc = rli.GetLinkDocument();
        // When the link is not loaded, the filter is tested on the link instance itself.
        if (linkedDoc == null)
            return rootElem;
        // Turns the host-side reference into one that is valid inside linkedDoc.
        Reference rootReference = reference.CreateReferenceInLink();

        return linkedDoc.GetElement(rootReference);
    }
}
