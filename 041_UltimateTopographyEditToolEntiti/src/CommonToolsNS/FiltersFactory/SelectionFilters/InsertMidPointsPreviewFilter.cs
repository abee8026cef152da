/*
 * Selection filter for a Revit pick session that also causes side effects each time an element or
 * reference is tested. It may run a pending zoom-to-fit, refresh temporary point shapes near the
 * cursor, and rebuild a selection preview at the hovered point. Which elements and references pass
 * depends on the current main mode. Element checks go to filters from the filters factory and to
 * the crease-mark storage. The preview element itself always passes the element check.
 */
using System;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Common.EnumsNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionPreviewCreatorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters
{
    internal class InsertMidPointsPreviewFilter : ISelectionFilter
    {
        private readonly IInsertMidPointsSelectionPreviewCreator _previewCreator;
        private ElementFilter _topoPointsFilter;
        private readonly ElementFilter _workPlaneFilter;
        private readonly Document _doc;
        private readonly IEnvCreaseMarkStorage _envCreaseMarkStorage;
        private readonly ITemporaryPointsSelectionManager _temporaryPointsSelectionManager;
        private readonly ICurrentState _currentState;
        private readonly IZoomToFitManager _zoomToFitManager;

        public InsertMidPointsPreviewFilter(
            IInsertMidPointsSelectionPreviewCreator previewCreator, 
            IFiltersFactory filtersFactory,
            Document doc)
        {
            _previewCreator = previewCreator;
            _topoPointsFilter = filtersFactory.TopoPointElementFilter;
            _workPlaneFilter = filtersFactory.WorkPlaneElementFilter;
            _doc = doc;
            // Storage, state, temporary-point and zoom services are resolved from the main
            // container rather than passed in, so they must be registered before this filter is
            // built.
            _envCreaseMarkStorage = IoCContainer.ResolveMain<IEnvCreaseMarkStorage>();
            _currentState = IoCContainer.ResolveMain<ICurrentState>();
            _temporaryPointsSelectionManager = IoCContainer.ResolveMain<ITemporaryPointsSelectionManager>();
            _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
        }
        
        public bool AllowElement(Element elem)
        {
            // This runs before any filtering, so a pending zoom-to-fit starts on whichever element
            // Revit tests first.
            if (_zoomToFitManager.NeedToBeLaunch())
                _zoomToFitManager.ZoomToFit();

            // The preview element passes in every mode, so hovering over the preview never blocks
            // the pick.
            if (elem.Id.Equals(_previewCreator.PreviewId))
                return true;
            
            // In point-moving mode, temporary shapes around the screen cursor are refreshed on
            // each element test, before the element itself is judged.
            if (_currentState.MainMode.Equals(MainMode.MoveFeaturePoints))
                _temporaryPointsSelectionManager.UpdateDirectShapesInArea(System.Windows.Forms.Cursor.Position);
            
            switch (IoCContainer.CurrentState.MainMode)
            {
                case MainMode.MovePickedTopoPoint:
                    return IsAllowInsertMidPoints(elem);
                case MainMode.MoveFeaturePoints:
                    return IsAllowSlopePath(elem);
            }
            
            // Any mode other than the two above accepts every element.
            return true;
        }
        
        private bool IsAllowSlopePath(Element elem)
        {
            return _topoPointsFilter.PassesFilter(elem) || _envCreaseMarkStorage.IsMarked(elem);
        }

        private bool IsAllowInsertMidPoints(Element elem)
        {
            return _topoPointsFilter.PassesFilter(elem) || _workPlaneFilter.PassesFilter(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // The preview is rebuilt at the hovered point for every reference Revit tests, whether
            // or not that reference then passes.
            _previewCreator.Rebuild(reference.GlobalPoint);

            var elem = _doc.GetElement(reference);
            
            switch (IoCContainer.CurrentState.MainMode)
            {
                // Only topo points pass as references in this mode; MoveFeaturePoints and all
                // other modes accept any reference.
                case MainMode.MovePickedTopoPoint:
                    return _topoPointsFilter.PassesFilter(elem);
                case MainMode.MoveFeaturePoints:
                    return true;
                default:
                    return true;
            }
        }
    }
}
