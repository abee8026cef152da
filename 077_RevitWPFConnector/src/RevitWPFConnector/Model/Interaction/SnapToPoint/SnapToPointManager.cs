/*
 * Tracks the cursor over the active Revit view and snaps a marker window to the nearest of a list
 * of model points. UpdateSnapPosition projects every source point to screen coordinates from the
 * view's zoom corners. It preselects the closest point when the cursor lies inside a marker-sized
 * box around it, and stores the zoom corners and view id it used. Tab, called by a keyboard hook,
 * cycles the preselection through the candidates near the cursor, ordered along connected straight
 * model curves when the caller's function supplies them. _sourcePointsScreen and _tabIds are
 * filled by these two methods and cleared by RemovePreselectedPoint.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitWPFConnector.Common;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.Hooks;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Cursor = System.Windows.Forms.Cursor;


namespace RevitWPFConnector.Model.Interaction.SnapToPoint;

public class SnapToPointManager
{
    //Utils
    private Document _doc;
    private UIDocument _uidoc;
    private readonly SnapToPointOptions _options;
    private readonly SnapToPointController _snapWindow;
    private readonly IntermediateWindowViewport3DX _intermediateWindow;
    private readonly KeyboardHookManager _keyboardHookManager;

    //Values
    private List<XYZ> _sourcePoints = new List<XYZ>();
    /// <summary>
    /// Screen projections of _sourcePoints, rebuilt on each UpdateSnapPosition pass that gets zoom
    /// corners; Tab reads the last set built.
    /// </summary>
    private List<SnapState> _sourcePointsScreen = new List<SnapState>();
    
    /// <summary>
    /// View id and zoom corners from the last completed update; ZoomCornersChanged compares against
    /// them to decide whether a tab cycle still applies.
    /// </summary>
    private ElementId _savedActiveViewId = ElementId.InvalidElementId;
    private IEnumerable<XYZ> _savedZoomCorners = new List<XYZ>();
    /// <summary>
    /// Holds the source index and screen point of the snapped point, while PreSelectedPoint exposes
    /// only its model location; both are null when nothing is snapped.
    /// </summary>
    private SnapState _preSelectedPoint;
    public XYZ PreSelectedPoint;
    /// <summary>
    /// Ordered indexes into _sourcePoints that Tab cycles through; an empty list means no cycle is
    /// active, and the first Tab press builds it.
    /// </summary>
    private List<int> _tabIds = new List<int>();
    /// <summary>
    /// Given candidate model points, returns elements; Tab keeps only those whose ModelCurve
    /// geometry is a Line.
    /// </summary>
    private Func<IEnumerable<XYZ>, List<Element>> _determineSuitableElements;


    public SnapToPointManager(Document doc, IntermediateWindowViewport3DX intermediateWindow,
        IEnumerable<XYZ> sourcePoints, SnapToPointOptions options = null)
    {
        _doc = doc;
        _uidoc = new UIDocument(_doc);
        _intermediateWindow = intermediateWindow;
        _sourcePoints = sourcePoints.ToList();
        _options = options ?? new SnapToPointOptions();
        _snapWindow = new SnapToPointController(doc, intermediateWindow, _options);
        _keyboardHookManager = new KeyboardHookManager();
        // The hook calls Tab, so Tab runs with whatever state the last UpdateSnapPosition left.
        _keyboardHookManager.SetTabAction(Tab);
    }
    

    /// <summary>
    ///     Use after UI was initialized
    /// </summary>
    public void RegisterTab()
    {
        // Hooks both the Revit main window and the intermediate window, so Tab works whichever has
        // focus; the WPF handle exists only once that window has been created.
        _keyboardHookManager?.Register([
            Autodesk.Windows.ComponentManager.ApplicationWindow,
            new System.Windows.Interop.WindowInteropHelper(_intermediateWindow).Handle
        ]);
    }

    public void UnregisterTab()
    {
        _keyboardHookManager?.Unregister();
    }

    public void SetSuitableElementsFunction(Func<IEnumerable<XYZ>, List<Element>> function)
    {
        _determineSuitableElements = function;
    }

    public void UpdateSourcePoints(IEnumerable<XYZ> sourcePoints)
    {
        _sourcePoints = sourcePoints.ToList();
        // New points invalidate stored indexes, so the preselection and any tab cycle are dropped.
        RemovePreselectedPoint();
    }
    
    public void UpdateSnapPosition()
    {
        //If the source point count is 0, the preselected point is removed
        if (!_sourcePoints.Any())
        {
            RemovePreselectedPoint();
            return;
        }
        if (_uidoc?.ActiveGraphicalView?.IsValidObject != true)
        {
            RemovePreselectedPoint();
            return;
        }

        // Sheets, schedules, table views and perspective 3D views get no marker.
        if (_uidoc.ActiveGraphicalView is ViewSheet
            || _uidoc.ActiveGraphicalView is ViewSchedule
            || _uidoc.ActiveGraphicalView is TableView
            || _uidoc.ActiveGraphicalView is View3D { IsPerspective: true })
        {
            RemovePreselectedPoint();
            return;
        }

        // The UIView matching the active view supplies the window rectangle and zoom corners used
        // for projection.
        var view = _uidoc.GetOpenUIViews().FirstOrDefault(w => w.ViewId.Equals(_uidoc.ActiveGraphicalView.Id));
        if (view?.IsValidObject != true)
        {
            RemovePreselectedPoint();
            return;
        }

        // The marker window size sets both the view inset and the capture box around each point.
        double height = _snapWindow.GetHeigthInPixels();
        double width = _snapWindow.GetWidthInPixels();

        // Scaled with SelectionOverlay.Scale so the cursor is in the same units as the view
        // rectangle and projected points.
        var cursorScreenPoint = Cursor.Position.ToPoint(SelectionOverlay.Scale);
        Rect activeViewRect = view.GetWindowRectangle().ToRect();
        // The cursor must lie in the view rectangle after it is inset by the marker size;
        // otherwise the marker is hidden.
        if (!activeViewRect.SetOffsetInside(width, height).IsInsideRectangle(cursorScreenPoint))
        {
            RemovePreselectedPoint();
            return;
        }
        
        IList<XYZ> zoomCorners = new List<XYZ>();
        try
        {
            zoomCorners = view.GetZoomCorners();
        }
        catch
        {
            // ignored
        }
        // With no corners the method returns without hiding the marker or saving state, so the
        // previous snap stays on screen.
        if (!zoomCorners.Any())
        {
            return;
        }

        //Nearest snap point
        _sourcePointsScreen = new List<SnapState>();
        foreach (var point in _sourcePoints)
        {
            var screenPoint = CoordinationUtils.TransformToScreenPoint(zoomCorners, activeViewRect,
                _uidoc.ActiveGraphicalView,
                point);
            // IndexOf returns the first match, so duplicate source points share one index.
            _sourcePointsScreen.Add(new SnapState
            {
                SelectedIndex = _sourcePoints.IndexOf(point),
                Location = point,
                ScreenPoint = screenPoint
            });
        }

        // Cannot be null here, because _sourcePoints was checked to be non-empty.
        var closestPointInScreen =
            _sourcePointsScreen.OrderBy(p => p.ScreenPoint.CalculateDistance(cursorScreenPoint)).FirstOrDefault();
        // While a cycle contains the nearest point and the view has not moved, the tabbed point
        // stays selected even if another is nearer; it is cleared only once the nearest point is
        // MaxDistanceBetweenSnapAndCursor (default 20 px) or more from the cursor.
        if (_tabIds.Any(i => i.Equals(closestPointInScreen.SelectedIndex)) && !ZoomCornersChanged(view))
        {
            if (closestPointInScreen.ScreenPoint.CalculateDistance(cursorScreenPoint) >=
                _options.MaxDistanceBetweenSnapAndCursor)
            {
                RemovePreselectedPoint();
            }
        }
        else if (new Rect(
                     closestPointInScreen.ScreenPoint.X - width / 2,
                     closestPointInScreen.ScreenPoint.Y - height / 2,
                     width,
                     height
                 ).SetOffsetOutside(_options.OutsideOffsetInPx, _options.OutsideOffsetInPx
                 ).IsInsideRectangle
                 (cursorScreenPoint))
        {
            // Reached when the cursor is inside the marker-sized box centred on the nearest point,
            // widened by OutsideOffsetInPx.
            LoadPreselectedPoint(closestPointInScreen);
        }
        else
        {
            RemovePreselectedPoint();
        }

        // Saved after each pass that got this far, so the next ZoomCornersChanged check compares
        // against this pass.
        _savedZoomCorners = zoomCorners;
        _savedActiveViewId = view.ViewId;
    }

    private void LoadPreselectedPoint(SnapState selectedPoint)
    {
        _preSelectedPoint = selectedPoint;
        PreSelectedPoint = selectedPoint.Location;
        
        _snapWindow?.UpdatePosition(selectedPoint.ScreenPoint);
        _snapWindow?.Show(true);
    }

    /// <summary>
    /// Also ends any tab cycle, so the next Tab press rebuilds candidates from the cursor.
    /// </summary>
    private void RemovePreselectedPoint()
    {
        _preSelectedPoint = null;
        PreSelectedPoint = null;
        _tabIds = new List<int>();
        _snapWindow?.Show(false);
    }

    /// <summary>
    /// Reports a change when the first or last zoom corner moved or the view differs; if corners
    /// cannot be read it reports no change.
    /// </summary>
    private bool ZoomCornersChanged(UIView view)
    {
        IList<XYZ> zoomCorners = new List<XYZ>();
        try
        {
            zoomCorners = view.GetZoomCorners();
        }
        catch
        {
            // ignored
        }
        if (!zoomCorners.Any())
        {
            return false;
        }

        return !zoomCorners.First().IsAlmostEqualTo(_savedZoomCorners.First())
               || !zoomCorners.Last().IsAlmostEqualTo(_savedZoomCorners.Last())
               || !_savedActiveViewId.Equals(view.ViewId);
    }

    public void Tab()
    {
        if (_preSelectedPoint == null)
        {
            return;
        }

        // Only the first press after a reset builds the cycle; later presses step through the same
        // list.
        if (!_tabIds.Any())
        {
            var cursorScreenPoint = Cursor.Position.ToPoint(SelectionOverlay.Scale);
            double height = _snapWindow.GetHeigthInPixels();
            double width = _snapWindow.GetWidthInPixels();
            List<SnapState> sourceScreenPointsInCursorArea = new List<SnapState>();
            
            foreach (var point in _sourcePointsScreen)
            {
                // The same capture box that UpdateSnapPosition uses, applied to every projected
                // point instead of only the nearest.
                if (new Rect(
                        point.ScreenPoint.X - width / 2,
                        point.ScreenPoint.Y - height / 2,
                        width,
                        height
                    ).SetOffsetOutside(_options.OutsideOffsetInPx, _options.OutsideOffsetInPx
                    ).IsInsideRectangle
                    (cursorScreenPoint))
                {
                    sourceScreenPointsInCursorArea.Add(point);
                }
            }

            if (!sourceScreenPointsInCursorArea.Any())
            {
                return;
            }

            // Nearest first, so both orderings below start from the point closest to the cursor.
            sourceScreenPointsInCursorArea = sourceScreenPointsInCursorArea.OrderBy(p =>
                p.ScreenPoint.CalculateDistance(cursorScreenPoint)).ToList();

            var suitableElements = new List<Element>();
            try
            {
                // Any exception from the callback or the filter leaves the list empty, which falls
                // back to plain distance order.
                suitableElements = _determineSuitableElements?.Invoke(
                    sourceScreenPointsInCursorArea.Select(p => p.Location)).Where(
                    wh => ((ModelCurve)wh)?.GeometryCurve is Line
                ).ToList();
            }
            catch (Exception e)
            {
                //ignore
            }

            if (suitableElements?.Any() == true)
            {
                _tabIds = TabinessByDistance(sourceScreenPointsInCursorArea, suitableElements);
            }
            else
            {
                //Tab to other points by their distance from the cursor
                _tabIds = sourceScreenPointsInCursorArea.Select(w => w.SelectedIndex).Distinct().ToList();
            }
        }

        // Fewer than two candidates leaves nothing to cycle.
        if (_tabIds.Count < 2)
        {
            return;
        }

        // If the snapped point is not in the cycle, the press does nothing.
        var currentCursorIndex = _tabIds.IndexOf(_preSelectedPoint.SelectedIndex);
        if (currentCursorIndex.Equals(-1))
        {
            return;
        }

        // Wraps to the start: with _tabIds [4, 1, 7] and point 7 selected (position 2), the next
        // position is 0, so point 4 is loaded.
        var nextCursorPointIndex = currentCursorIndex.Equals(_tabIds.Count - 1) ? 0 : currentCursorIndex + 1;
        var pointId = _tabIds[nextCursorPointIndex];
        var nextPoint = _sourcePointsScreen.FirstOrDefault(w => w.SelectedIndex.Equals(pointId));

        LoadPreselectedPoint(nextPoint);
    }

    /// <summary>
    /// Walks the candidates nearest first and puts each one after the far endpoints of straight
    /// model curves that touch it. Each curve is used once and only when its far endpoint is a
    /// projected source point. Distinct keeps first occurrences, so candidates A and B with a curve
    /// A–C give the order A, C, B.
    /// </summary>
    private List<int> TabinessByDistance(List<SnapState> sourcePoints, List<Element> modelCurves)
    {
        List<ElementId> usedModelCurvesIds = new List<ElementId>();
        List<SnapState> tabIds;
        tabIds = new List<SnapState>();
        foreach (var sourcePoint in sourcePoints)
        {
            tabIds.Add(sourcePoint);

            var nearModelCurves = new List<ModelCurve>();
            foreach (var element in modelCurves)
            {
                if (element is not ModelCurve modelCurve)
                {
                    continue;
                }

                if (!modelCurve.GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(sourcePoint.Location) &&
                    !modelCurve.GeometryCurve.GetEndPoint(1).IsAlmostEqualTo(sourcePoint.Location))
                {
                    continue;
                }

                nearModelCurves.Add(modelCurve);
            }

            //Adds the opposite endpoints of the connected model curves
            foreach (var modelCurve in nearModelCurves)
            {
                if (usedModelCurvesIds.Any(w => w.Equals(modelCurve.Id)))
                {
                    continue;
                }

                // Picks the endpoint that does not coincide with the candidate, within
                // IsAlmostEqualTo tolerance.
                var point = modelCurve.GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(sourcePoint.Location)
                    ? modelCurve.GeometryCurve.GetEndPoint(1)
                    : modelCurve.GeometryCurve.GetEndPoint(0);

                var pointInScreen =
                    _sourcePointsScreen.FirstOrDefault(w => w.Location.IsAlmostEqualTo(point));

                // Far endpoints that are not source points are skipped, and their curve stays
                // unused for later candidates.
                if (pointInScreen?.Location == null)
                {
                    continue;
                }


                usedModelCurvesIds.Add(modelCurve.Id);
                tabIds.Add(pointInScreen);
            }
        }
        return tabIds.Select(w => w.SelectedIndex).Distinct().ToList();
    }
}
