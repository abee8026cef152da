/*
 * Runs an interactive point-picking session in the active view and returns the picked coordinates.
 * PickPoints follows a fixed order. First, setDependency stores the document, UI document and
 * selection filter and initializes the injected helpers. Next, the 3D view is turned to look
 * straight down and zoomed onto the topography points, and the method waits until picking is
 * finished. Afterwards the points are read, two transactions run steps through the point picker
 * and the tool event handler, and the start position is requested again. Each model step runs in a
 * Revit transaction that is disposed in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Позволяет выбрать точки на активном виде и возвращает выбранные координаты.
/// </summary>
internal sealed partial class PointPickCommand : IPointSource {
    public PointPickCommand(ISelectionFilterFactory typeSelectionFilterFactory, IPointPicker handler, IViewProcessor workerPointAndMouseMover,
        IEditorContext viewModelProvider, IAppStartup guiHandler, IPointPicker2 lineHandler, IToolEventHandler zoomHandler, ITopoPointManager dependencyFactory) {
        _typeSelectionFilterFactory = typeSelectionFilterFactory;
        _handler = handler;
        _workerPointAndMouseMover = workerPointAndMouseMover;
        _viewModelProvider = viewModelProvider;
        _guiHandler = guiHandler;
        _lineHandler = lineHandler;
        _zoomHandler = zoomHandler;
        _dependencyFactory = dependencyFactory;
    }

    /// <summary>
    /// setDependency must run first: _document and _uiDocument are null until it assigns them, and
    /// every later step reads them.
    /// </summary>
    public IList<XYZ> PickPoints(UIApplication uiApplication) {
        setDependency(uiApplication);
        zoomToTopography();
        zoomToInitialPoints();
        // The loop body is empty; control stays here until isPickingFinished reports true.
        do {
        } while (!isPickingFinished());
        // The points are read before the two transactions below run.
        var pickedPoints = GetPickedPoints();
        deleteTemporaryPoints();
        setInitialPoints();
        resetStartPosition();
        return pickedPoints;
    }

    private void zoomToTopography() {
        var view = _uiDocument.ActiveGraphicalView as View3D;

        // Only an unlocked 3D view with an open UI window is reoriented; any other view is left as
        // it is.
        if(view == null || view.IsLocked) {
            return;
        }

        var window = _uiDocument.GetOpenUIViews()
            .FirstOrDefault(o => o.ViewId.Equals(view.Id));

        if(window == null) {
            return;
        }

        var oldOrient = view.GetOrientation();

        // Keeps the eye position and sets up to +Y and forward to -Z, so the view looks straight
        // down.
        view.SetOrientation(new ViewOrientation3D(oldOrient.EyePosition, XYZ.BasisY, -XYZ.BasisZ));

        var vertices = _dependencyFactory.ManagePoints()
            .Select(o => o.GetXyz()).ToList();

        // With no topography points there is nothing to frame, so the window just zooms to fit.
        if(!CollectionHelper.HasAny(vertices)) {
            window.ZoomToFit();

            return;
        }

        // Frames the points' XY extent, padded by 10 on every side, at a height 10 above the
        // highest point. For example, X 0..50, Y 0..30 and top Z 5 give corners (-10, -10, 15) and
        // (60, 40, 15).
        double minX = vertices.Min(o => o.X) - 10;
        double minY = vertices.Min(o => o.Y) - 10;
        double maxX = vertices.Max(o => o.X) + 10;
        double maxY = vertices.Max(o => o.Y) + 10;
        var topVertice = vertices.Max(o => o.Z) + 10;

        var minPoint = new XYZ(minX, minY, topVertice);
        var maxPoint = new XYZ(maxX, maxY, topVertice);

        window.ZoomAndCenterRectangle(minPoint, maxPoint);
    }

    private IList<XYZ> GetPickedPoints() {
        // A cancelled session returns an empty list instead of the collected points.
        if(_viewModelProvider.GetElevationMode().Equals(ElevationMode.Cancel)) {
            return new List<XYZ>();
        }

        return _handler.CollectPoints();
    }

    private void resetStartPosition() {
        _guiHandler.GetStartControlPosition();
    }

    private void setFocusThroughMouse() {
        var startControlPosition = _guiHandler.GetStartControlPosition();
        var pickedPoint = _lineHandler.PickPoint(_uiDocument, startControlPosition);

        if(pickedPoint == null) {
            return;
        }

        tryToSetFocus(pickedPoint);
    }

    /// <summary>
    /// Удаляет все точки, которые были нарисованы этой роботой.
    /// </summary>
    private void deleteTemporaryPoints() {
        // The handler call runs inside its own transaction, and finally disposes the transaction
        // even if a step throws.
        var transaction = new Transaction(_document);

        try {
            transaction.Start("Удалить временные точки");

            _handler.CollectPoints();

            transaction.Commit();
        } finally {
            transaction.Dispose();
        }
    }

    private void zoomToInitialPoints() {
        _zoomHandler.ApplyOptions(0);
    }

    private void setInitialPoints() {
        var transaction = new Transaction(_document);

        try {
            transaction.Start("Удалить временные точки");

            _zoomHandler.ApplyOptions();

            transaction.Commit();
        } finally {
            transaction.Dispose();
        }
    }

    private void tryToSetFocus(XYZ xyz) {
        var transaction = new Transaction(_document);

        try {
            // The projected point is null when the view direction is almost parallel to the sketch
            // plane, and it is passed to the picker's Update as it is.
            transaction.Start("Удалить временные точки");

            var correctedXyz = getCorrectTransformedXyz(xyz);

            _handler.Update(correctedXyz);

            transaction.Commit();
        } finally {
            transaction.Dispose();
        }
    }

    private XYZ getCorrectTransformedXyz(XYZ xyz) {
        // Projects the point along the view direction onto the sketch plane. The point and the
        // point one view-direction step ahead are both moved into plane coordinates, where the
        // plane is Z = 0.
        var plane = _uiDocument.ActiveGraphicalView.SketchPlane.GetPlane();
        var transform = calculatePlaneTransform(plane);
        var tranformedPoints = new List<XYZ> {
            xyz, xyz + _uiDocument.ActiveGraphicalView.ViewDirection
        }.Select(transform.Inverse.OfPoint);
        var orderedPoints = tranformedPoints.OrderBy(o => o.Z).ToList();

        // Если линия почти параллельна плоскости SketchPlane полностью, то она не будет выбрана.
        if(Math.Abs(orderedPoints[1].Z - orderedPoints[0].Z) < 0.001) {
            return null;
        }

        // Example: local Z values -2 and -1 give a percent of 2, and moving two steps from the
        // lower point reaches Z = 0, the plane. The result is then mapped back to model
        // coordinates.
        double percent = (0 - orderedPoints[0].Z) / (orderedPoints[1].Z - orderedPoints[0].Z);

        var transformedXyz = orderedPoints[0] + (orderedPoints[1] - orderedPoints[0]).Normalize()
                             * orderedPoints[0].DistanceTo(orderedPoints[1]) * percent;

        return transform.OfPoint(transformedXyz);
    }

    private Transform calculatePlaneTransform(Plane plane) {
        var transform = Transform.Identity;

        transform.Origin = plane.Origin;
        transform.BasisX = plane.XVec;
        transform.BasisZ = plane.Normal;
        // Y is the cross product of X and the normal, so it is perpendicular to both; with Z as
        // the plane normal, local Z = 0 is the plane itself.
        transform.BasisY = transform.BasisX.CrossProduct(transform.BasisZ).Normalize();

        return transform;
    }

    /// <summary>
    /// Инициализирует используемые ресурсы.
    /// </summary>
    private void setDependency(UIApplication uiApplication) {
        _handler.Initialize(uiApplication);
        _document = uiApplication.ActiveUIDocument.Document;
        // The selection filter receives the same point picker that later collects the points.
        _selectionFilter = _typeSelectionFilterFactory.SelectionFilter(uiApplication.ActiveUIDocument, _handler);
        _uiDocument = uiApplication.ActiveUIDocument;

        _workerPointAndMouseMover.UpdateView();
        _guiHandler.OnStartup(uiApplication);
        // Resets the editor context's count to 0 at the start of each session.
        _viewModelProvider.SetCount(0);
        _zoomHandler.ApplyOptions(uiApplication);
    }

    private readonly ISelectionFilterFactory _typeSelectionFilterFactory;
    private readonly IPointPicker _handler;
    private readonly IViewProcessor _workerPointAndMouseMover;
    private readonly IEditorContext _viewModelProvider;
    private readonly IAppStartup _guiHandler;
    private readonly IPointPicker2 _lineHandler;
    private readonly IToolEventHandler _zoomHandler;
    private readonly ITopoPointManager _dependencyFactory;
    private Document _document = null!;
    private ISelectionFilter _selectionFilter = null!;
    private UIDocument _uiDocument = null!;
}
