/*
 * Restricts a Revit pick to curve elements in the host model or in linked models. AllowElement may
 * first run a pending zoom-to-fit and refuses everything in views the factory rejects. It then
 * passes elements of the factory's line filter and every link instance, leaving AllowReference to
 * decide which element inside a link was picked.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

internal class AddLinesSelectionFilter
    : ISelectionFilter {
    private readonly Document _doc;
    private readonly IFiltersFactory _filtersFactory;
    private readonly UIDocument _uiDoc;
    private readonly ElementFilter _modelCurveElementFilter;
    private readonly IZoomToFitManager _zoomToFitManager;

    public AddLinesSelectionFilter(UIDocument uiDoc, IFiltersFactory filtersFactory) {
        _uiDoc = uiDoc;
        _doc = uiDoc.Document;
        _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
        _modelCurveElementFilter = filtersFactory.GetAddLinesSelectionElementFilter();
        _filtersFactory = filtersFactory;
    }

    public bool AllowElement(Autodesk.Revit.DB.Element elem) {
        if (_zoomToFitManager.NeedToBeLaunch())
            _zoomToFitManager.ZoomToFit();

        if (!IsActiveViewIsAllowed())
            return false;
        return _modelCurveElementFilter.PassesFilter(elem) || elem is RevitLinkInstance;
    }

    private bool IsActiveViewIsAllowed()
        => _filtersFactory.IsViewValidForSelecting(_uiDoc.ActiveGraphicalView);

    public bool AllowReference(Reference reference, XYZ? position) {
        var element = _doc.GetElement(reference);
        return CheckElement(element, reference);
    }

    /// <summary>
    /// A link instance never matches by itself. Only a CurveElement found through it, looked up in
    /// the linked document, is accepted.
    /// </summary>
    private bool CheckElement(Autodesk.Revit.DB.Element element, Reference reference) {
        if (element is CurveElement)
            return true;
        if (element is not RevitLinkInstance revitLinkInstance)
            return false;
        return CheckRevitLinkInstance(revitLinkInstance, reference);
    }

    private bool CheckRevitLinkInstance(RevitLinkInstance revitLinkInstance, Reference reference) {
        // A reference with no linked element id names no element inside the link, so there is
        // nothing to test.
        if (reference.LinkedElementId.Equals(ElementId.InvalidElementId))
            return false;
        var linkReference = reference.CreateReferenceInLink();
        var element = revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
        return CheckElement(element, linkReference);
    }
}
