/*
 * Filters the pick for adding points to the topography and draws a live preview as the cursor
 * moves. In relative elevation mode, only elements held in the mark storage pass, and each
 * accepted check refills a DirectShape with the topo mesh under the cursor. In absolute mode, only
 * sketch planes pass, and only in top or bottom views. CreateDirectShapeElement must run before
 * any relative-mode check, because those checks write to the shape it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Drawing;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

internal class AddPointsSelectionFilter
    : ISelectionFilter {
    private readonly ElementId _topoId;
    private System.Drawing.Point _lastPosition;
    private readonly ElementCategoryFilter _workPlaneFilter;
    private readonly UIDocument _uiDoc;
    private readonly IFiltersFactory _filtersFactory;
    private readonly ITopoElement _topoElem;
    private readonly ICoordinateTransformer _coordinateTransformer;
    private DirectShape _directShape;
    private readonly IMarkStorage _markStorage;
    private readonly IZoomToFitManager _zoomToFitManager;
    private readonly IPressKey _pressKey;

    public AddPointsSelectionFilter(UIDocument uiDoc, ElementId topoId, IFiltersFactory filtersFactory) {
        _topoId = topoId;
        _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
        _uiDoc = uiDoc;
        _topoElem = IoCContainer.ResolveMain<ITopoManager>().GetTopoElement();
        _filtersFactory = filtersFactory;
        _pressKey = IoCContainer.ResolveMain<IPressKey>();
        _coordinateTransformer = IoCContainer.ResolveMain<ICoordinateTransformer>();
        _workPlaneFilter = new ElementCategoryFilter(BuiltInCategory.OST_SketchPlanes);
        _markStorage = IoCContainer.ResolveMain<IMarkStorage>();
    }

    /// <summary>
    /// Creating the element needs an open transaction on the document. Registering the shape in the
    /// mark storage lets the relative-mode check accept picks on it.
    /// </summary>
    public void CreateDirectShapeElement(Document document) {
        _directShape = DirectShape.CreateElement(document,
            new ElementId(BuiltInCategory.OST_GenericModel));
        _markStorage.Set(_directShape);
    }

    public bool AllowElement(Autodesk.Revit.DB.Element elem) {
        if (_zoomToFitManager.NeedToBeLaunch())
            _zoomToFitManager.ZoomToFit();

        if (!IsActiveViewAllowed())
            return false;

        // The preview element is refused, so a pick never lands on the preview itself.
        if (IoCContainer.AddPointsPreviewManager.GetCurrentId().Equals(elem.Id))
            return false;
        if (IoCContainer.ViewModelManager.GetAddPointsMode() == Common.EnumsNS.ElevationType.Relative)
            return IsUnderTheTopoElement(elem);
        return CheckElementsInAbsoluteMode(elem);
    }

    private bool IsUnderTheTopoElement(Autodesk.Revit.DB.Element elem) {
        if (!_markStorage.IsMarked(elem))
            return false;

        // The cursor's screen position is mapped into model coordinates; a null result refuses the
        // element.
        var position = _coordinateTransformer.FromScreenToRevit(_uiDoc, System.Windows.Forms.Cursor.Position);
        if (position is null)
            return false;
        // ViewDirection points toward the viewer, so its negation looks into the model. The probe
        // starts 30 units back toward the viewer from the cursor point and is cast into the model.
        var viewDirection = _uiDoc.ActiveGraphicalView.ViewDirection.Negate().Normalize();
        var mesh = _topoElem.GetTriangleMeshUnder(position - viewDirection * 30, viewDirection);
        // A null mesh is filtered out, which leaves the shape empty. Regenerate makes the new
        // shape appear before the pick continues.
        _directShape.SetShape(new List<GeometryObject> { mesh }.Where(x => x is not null).ToList());
        elem.Document.Regenerate();
        return true;
    }

    private bool IsActiveViewAllowed()
        => _filtersFactory.IsViewValidForSelecting(_uiDoc.ActiveGraphicalView);

    private bool CheckElementsInAbsoluteMode(Autodesk.Revit.DB.Element elem)
            => IsTopOrBottomView() && _workPlaneFilter.PassesFilter(elem);

    private bool IsTopOrBottomView() {
        var viewDirection = _uiDoc.ActiveGraphicalView.ViewDirection.Normalize();
        return viewDirection.IsAlmostEqualTo(XYZ.BasisZ) || viewDirection.IsAlmostEqualTo(XYZ.BasisZ.Negate());
    }

    public bool AllowReference(Reference reference, XYZ? position) {
        CreatePreview(position);
        return true;
    }

    /// <summary>
    /// Positions closer than 5 px on both axes count as the same; for example, (200,300) and
    /// (203,304) match, but (206,300) does not.
    /// </summary>
    private bool ComparePositions(System.Drawing.Point point1, System.Drawing.Point point2)
        => Math.Abs(point1.X - point2.X) < 5 && Math.Abs(point1.Y - point2.Y) < 5;

    private void CreatePreview(XYZ position) {
        // Skipping small moves stops the preview from being rebuilt on every reference check.
        // _lastPosition starts at (0,0), so a first check near the screen origin is skipped too.
        if (ComparePositions(_lastPosition, System.Windows.Forms.Cursor.Position))
            return;

        _lastPosition = System.Windows.Forms.Cursor.Position;
        IoCContainer.AddPointsPreviewManager.CreatePreview(position);
    }
}
