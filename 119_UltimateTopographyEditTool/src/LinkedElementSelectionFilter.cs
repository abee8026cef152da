/*
 * Selection filter for picking curve elements either in the host document or inside a linked
 * document. At element level it accepts whatever the injected filter passes and every Revit link
 * instance, but only in a supported active view. At reference level it keeps only curves. For a
 * reference into a link, the linked element is resolved from the link's document and the same
 * curve test is repeated on it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LinkedElementSelectionFilter : ISelectionFilter
{
    private readonly Document _document;
    private readonly ISelectionFilterFactory _filterFactory;
    private readonly UIDocument _uiDocument;
    private readonly ElementFilter _elementFilter;
    private readonly IPointSelectorEventHandler _pointSelectorHandler;

    public LinkedElementSelectionFilter(Document document,
                                        ISelectionFilterFactory filterFactory,
                                        UIDocument uiDocument,
                                        ElementFilter elementFilter,
                                        IPointSelectorEventHandler pointSelectorHandler)
    {
        _document = document;
        _filterFactory = filterFactory;
        _uiDocument = uiDocument;
        _elementFilter = elementFilter;
        _pointSelectorHandler = pointSelectorHandler;
    }

    public bool AllowElement(Element element)
    {
        if (_pointSelectorHandler.__n136223e1b07edb5ebc7b4150())
            _pointSelectorHandler.__n136223e1b07edb5ebc7b4150();

        if (!IsViewSupported())
            return false;

        // Link instances pass regardless of the filter; the real decision for them is made per
        // reference in AllowReference.
        return _elementFilter.PassesFilter(element) || element is RevitLinkInstance;
    }

    private bool IsViewSupported()
    {
        return _filterFactory.__na58e7a9f74ec3d7bfeac3780(_uiDocument.ActiveGraphicalView);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        var element = _document.GetElement(reference);
        return IsSelectableReference(element, reference);
    }

    private bool IsSelectableReference(Element element, Reference reference)
    {
        // Curves are accepted directly; anything that is neither a curve nor a link, including a
        // null element, is rejected.
        if (element is CurveElement)
            return true;

        if (element is RevitLinkInstance linkInstance)
            return IsSelectableLinkedReference(linkInstance, reference);

        return false;
    }

    private bool IsSelectableLinkedReference(RevitLinkInstance linkInstance, Reference reference)
    {
        // A pick on the link instance as a whole has an invalid linked id and is refused, so the
        // link itself cannot be selected, only elements inside it.
        if (reference.LinkedElementId.Equals(ElementId.InvalidElementId))
            return false;

        // The reference is converted into the link's context and the check recurses on the linked
        // element, so a linked curve passes and any other linked element fails.
        var linkReference = reference.CreateReferenceInLink();
        var linkedElement = linkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
        return IsSelectableReference(linkedElement, linkReference);
    }
}
