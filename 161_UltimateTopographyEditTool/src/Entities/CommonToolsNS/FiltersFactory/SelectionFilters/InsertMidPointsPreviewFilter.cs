/*
 * Decides what may be picked during a topography pick and keeps a selection preview in step with
 * the pointer. For each hovered element it first runs any pending zoom-to-fit and always accepts
 * the preview element. In insert-midpoints mode it also refreshes the temporary point shapes
 * around the cursor. It then applies the rule for the current main mode. For each hovered
 * reference it rebuilds the preview at the hit point before checking the mode, and modes other
 * than slope arrow and insert midpoints accept everything.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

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
        Document doc
        )
    {
        _previewCreator = previewCreator;
        _workPlaneFilter = filtersFactory.WorkPlaneElementFilter;
        _topoPointsFilter = filtersFactory.TopoPointElementFilter;
        // Collaborators that are not passed in are resolved from the main container when the
        // filter is built, so the container must be ready before construction.
        _envCreaseMarkStorage = IoCContainer.ResolveMain<IEnvCreaseMarkStorage>();
        _doc = doc;
        _temporaryPointsSelectionManager = IoCContainer.ResolveMain<ITemporaryPointsSelectionManager>();
        _currentState = IoCContainer.ResolveMain<ICurrentState>();
        _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
    }

    public bool AllowElement(Element elem)
    {
        if (_zoomToFitManager.NeedToBeLaunch())
        {
            _zoomToFitManager.ZoomToFit();
        }
        // This check comes before the mode rules so the preview shape never blocks its own
        // picking, whatever the mode.
        if (elem.Id.Equals(_previewCreator.PreviewId))
        {
            return true;
        }

        if (_currentState.MainMode.Equals(MainMode.InsertMidPoints))
        {
            // This uses the screen cursor in pixels, not a model point, to pick which temporary
            // shapes to update.
            _temporaryPointsSelectionManager.UpdateDirectShapesInArea(Cursor.Position);
        }

        var mainMode = IoCContainer.CurrentState.MainMode;
        switch (mainMode)
        {
            case MainMode.SlopeArrow:
                return IsAllowSlopePath(elem);
            case MainMode.InsertMidPoints:
                return IsAllowInsertMidPoints(elem);
            default:
                return true;
        };
    }

    private bool IsAllowSlopePath(Element elem)
    {
        // A slope-arrow pick may land on a topo point or on an element recorded in the crease-mark
        // storage.
        return _topoPointsFilter.PassesFilter(elem) || _envCreaseMarkStorage.IsMarked(elem) == true;
    }

    private bool IsAllowInsertMidPoints(Element elem)
    {
        return _topoPointsFilter.PassesFilter(elem) || _workPlaneFilter.PassesFilter(elem);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        // This runs before the mode check, so the preview follows the pointer even over references
        // that are then rejected.
        _previewCreator.Rebuild(reference.GlobalPoint);
        switch (IoCContainer.CurrentState.MainMode)
        {
            case MainMode.SlopeArrow:
                return true;
            case MainMode.InsertMidPoints:
                // In insert-midpoints mode, only references whose element passes the topo point
                // filter are accepted.
                var elem = _doc.GetElement(reference);
                return _topoPointsFilter.PassesFilter(elem);
            default:
                return true;
        }
    }

}
