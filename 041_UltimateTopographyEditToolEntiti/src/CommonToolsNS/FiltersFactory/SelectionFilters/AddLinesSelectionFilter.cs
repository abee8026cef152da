/*
 * Decides what may be picked when adding lines. After a pending zoom-to-fit and the view check,
 * AllowElement accepts elements that pass the factory's add-lines filter, and also every Revit
 * link instance. AllowReference narrows this to curve elements. A reference into a link is
 * followed to the linked element, so only curves inside the link pass.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.IoC;
using Mesh = Autodesk.Revit.DB.Mesh;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters
{
    internal class AddLinesSelectionFilter : ISelectionFilter
    {
        private readonly Document _doc;
        private readonly IFiltersFactory _filtersFactory;
        private readonly Autodesk.Revit.UI.UIDocument _uiDoc;
        private readonly ElementFilter _modelCurveElementFilter;
        private readonly IZoomToFitManager _zoomToFitManager;

        public AddLinesSelectionFilter(Autodesk.Revit.UI.UIDocument uiDoc, IFiltersFactory filtersFactory)
        {
            _uiDoc = uiDoc;
            _doc = uiDoc.Document;
            _filtersFactory = filtersFactory;
            _modelCurveElementFilter = _filtersFactory.GetAddLinesSelectionElementFilter();
            _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
        }

        public bool AllowElement(Element elem)
        {
            if (_zoomToFitManager.NeedToBeLaunch())
            {
                _zoomToFitManager.ZoomToFit();
            }
            if (!IsActiveViewIsAllowed())
                return false;
            if (_modelCurveElementFilter.PassesFilter(elem))
                
                return true;

            // Link instances pass at element level so that their contents can be judged per
            // reference in AllowReference.
            return elem is RevitLinkInstance;
        }

        private bool IsActiveViewIsAllowed()
        {
            return _filtersFactory.IsViewValidForSelecting(_uiDoc.ActiveGraphicalView);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            var element = _doc.GetElement(reference);
            return CheckElement(element, reference);
        }

        private bool CheckElement(Element element, Reference reference)
        {
            // Only a CurveElement is accepted. A null element fails both type tests and returns
            // false.
            if (element is not CurveElement)
            {
                if (element is RevitLinkInstance revitLinkInstance)
                    return CheckRevitLinkInstance(revitLinkInstance, reference);
                else
                    return false;
            }

            return true;
        }

        private bool CheckRevitLinkInstance(RevitLinkInstance revitLinkInstance, Reference reference)
        {
            // A reference to the link instance itself carries no linked element id and is refused.
            if (reference.LinkedElementId.Equals(ElementId.InvalidElementId))
                return false;

            // The linked element is checked with the in-link reference, so the same CurveElement
            // rule applies inside the linked document.
            var revitLinkReference = reference.CreateReferenceInLink();
            var element =
                revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
            return CheckElement(element, revitLinkReference);
        }
    }
}
