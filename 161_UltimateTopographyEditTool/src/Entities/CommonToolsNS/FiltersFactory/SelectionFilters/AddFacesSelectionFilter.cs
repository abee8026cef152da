/*
 * Restricts a Revit pick to topography faces, including faces inside linked models. Element checks
 * come first: each call may run a pending zoom-to-fit, the active view must be selectable, and
 * preview shapes marked by the face mark storage are refused. Reference checks then accept only a
 * Face or Mesh of a TopographySurface, and linked references are resolved into the link's own
 * document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceMarkStorageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

internal class AddFacesSelectionFilter
    : ISelectionFilter {
    private readonly Document? _doc;
    private readonly ExtensibleStorageFilter _filter;
    private IFiltersFactory _filtersFactory;
    private readonly UIDocument _uiDoc;
    private readonly IAddFaceMarkStorage _addFaceMarkStorage;
    private readonly IZoomToFitManager _zoomToFitManager;

    public AddFacesSelectionFilter(UIDocument uidoc, IFiltersFactory filtersFactory) {
        _doc = uidoc.Document;
        _uiDoc = uidoc;
        _addFaceMarkStorage = IoCContainer.ResolveMain<IAddFaceMarkStorage>();
        _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
        _filter = new ExtensibleStorageFilter(IoCContainer.MarkStorage.Guid);
        _filtersFactory = filtersFactory;
    }

    public bool AllowElement(Autodesk.Revit.DB.Element elem) {
        if (_zoomToFitManager.NeedToBeLaunch())
            _zoomToFitManager.ZoomToFit();

        if (!IsActiveViewIsAllowed())
            return false;

        if (IsPreviewDirectShape(elem))
            return false;

        // Elements carrying the mark storage's schema, and the current topo itself, fall through
        // to the final true. Any other element is accepted only if the work plane filter passes
        // it.
        if (_filter.PassesFilter(elem)
            || IoCContainer.TopoManager.GetTopoId().Equals(elem.Id))
            ;
        else
            return _filtersFactory.WorkPlaneElementFilter.PassesFilter(elem) == true;

        return true;
    }

    private bool IsPreviewDirectShape(Autodesk.Revit.DB.Element elem)
        => _addFaceMarkStorage.IsMarked(elem);

    private bool IsActiveViewIsAllowed()
        => _filtersFactory.IsViewValidForSelecting(_uiDoc.ActiveGraphicalView);

    public bool AllowReference(Reference reference, XYZ? position) {
        var element = _doc.GetElement(reference);

        if (IsPreviewDirectShape(element))
            return false;

        // Anything that is not a link instance goes straight to the element check. For a link
        // instance, the picked element is looked up in the linked document.
        if (element is TopographySurface
            || element is not RevitLinkInstance revitLinkInstance)
            return CheckElement(element, reference);

        return CheckRevitLinkInstance(revitLinkInstance, reference);
    }

    private bool CheckElement(Autodesk.Revit.DB.Element element, Reference reference) {
        if (element is null)
            return false;
        if (element is not TopographySurface)
            return false;
        var referenceElement = element.GetGeometryObjectFromReference(reference);
        return referenceElement is Autodesk.Revit.DB.Face || referenceElement is Mesh;
    }

    /// <summary>
    /// The reference is rebuilt with CreateReferenceInLink so that the geometry lookup in
    /// CheckElement runs against the linked element rather than the host's link instance.
    /// </summary>
    private bool CheckRevitLinkInstance(RevitLinkInstance revitLinkInstance, Reference reference) {
        var element = revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
        var reference2 = reference.CreateReferenceInLink();
        return CheckElement(element, reference2);
    }
}
