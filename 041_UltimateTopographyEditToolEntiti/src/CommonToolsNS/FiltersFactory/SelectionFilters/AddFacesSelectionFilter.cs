/*
 * Decides what may be picked when adding faces. AllowElement first runs any pending zoom-to-fit.
 * It then refuses everything when the active view is not valid for selecting, and refuses preview
 * shapes marked in the add-face storage. Otherwise it accepts mark-schema elements, the topo
 * element and work plane elements. AllowReference then accepts only faces or meshes, resolving
 * references inside links against the linked document, and refuses host topography surfaces.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceMarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.IoC;
using Mesh = Autodesk.Revit.DB.Mesh;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters
{
    internal class AddFacesSelectionFilter : ISelectionFilter
    {
        private readonly Document _doc;
        private readonly ExtensibleStorageFilter _filter;
        private IFiltersFactory _filtersFactory;
        private readonly UIDocument _uiDoc;
        private readonly IAddFaceMarkStorage _addFaceMarkStorage;
        private readonly IZoomToFitManager _zoomToFitManager;
        public AddFacesSelectionFilter(UIDocument uidoc, IFiltersFactory filtersFactory)
        {
            _uiDoc = uidoc;
            _doc = uidoc.Document;
            _filter = new ExtensibleStorageFilter(IoCContainer.MarkStorage.Guid);
            _filtersFactory = filtersFactory;
            _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
            _addFaceMarkStorage = IoCContainer.ResolveMain<IAddFaceMarkStorage>();
        }

        public bool AllowElement(Element elem)
        {
            // AllowElement is called for candidate elements while a pick is running, so a pending
            // zoom-to-fit is carried out from here.
            if (_zoomToFitManager.NeedToBeLaunch())
            {
                _zoomToFitManager.ZoomToFit();
            }

            if (!IsActiveViewIsAllowed())
                return false;
            if (IsPreviewDirectShape(elem))
                return false;
            // Three ways in: extensible storage of the mark schema's Guid, the id of the current
            // topo element, or the factory's work plane filter.
            if (_filter.PassesFilter(elem) ||
                IoCContainer.TopoManager.GetTopoId().Equals(elem.Id) ||
                _filtersFactory.WorkPlaneElementFilter.PassesFilter(elem))
            {
                return true;
            }

            return false;
        }

        private bool IsPreviewDirectShape(Element elem)
        {
            return _addFaceMarkStorage.IsMarked(elem);
        }

        private bool IsActiveViewIsAllowed()
        {
            return _filtersFactory.IsViewValidForSelecting(_uiDoc.ActiveGraphicalView);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Preview shapes are refused again at reference level, before any geometry is looked
            // at.
            var element = _doc.GetElement(reference);

            if (IsPreviewDirectShape(element))
                return false;

            // A host TopographySurface always yields false. A link instance is resolved through
            // the linked document, and anything else goes straight to the face/mesh check.
            if (element is not TopographySurface)
            {
                if (element is not RevitLinkInstance revitLinkInstance)
                    return CheckElement(element, reference);

                return CheckRevitLinkInstance(revitLinkInstance, reference);
            }

            return false;
        }

        private bool CheckElement(Element element, Reference reference)
        {
            // A linked id that resolves to nothing gives a null element, which is refused here.
            if (element == null)
                return false;

            if (element is TopographySurface)
                return false;

            var geometryObject = element.GetGeometryObjectFromReference(reference);

            // Only a face or a mesh under the reference qualifies, so edges and other geometry
            // objects are refused.
            return geometryObject is Face || geometryObject is Mesh;
        }

        private bool CheckRevitLinkInstance(RevitLinkInstance revitLinkInstance, Reference reference)
        {
            // The element is taken from the link document by LinkedElementId.
            // CreateReferenceInLink turns the reference into one that resolves within that
            // document, so its geometry can be read.
            var element =
                revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);

            var revitLinkReference = reference.CreateReferenceInLink();

            return CheckElement(element, revitLinkReference);
        }
    }
}
