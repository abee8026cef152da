/*
 * Aligns the orthographic camera of an intermediate WPF window with the active Revit view, so that
 * WPF overlays sit on Revit's drawing. Each RequestRender replaces any still-pending dispatcher
 * job with a new Render-priority job. That job reads the active view's zoom corners and window
 * rectangle, stores the rectangle in the static ScreenRect and a cached Rect, calls FitCamera, and
 * then runs the action last stored by QueueAction. FitCamera matches camera directions to the
 * Revit view, then compares where a fixed probe box appears in WPF and in Revit, rescales the
 * camera width and shifts its position. Dispose aborts queued work and releases the references.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Common;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.IntermediateModel.UI.ViewModels;
using OrthographicCamera = HelixToolkit.Wpf.SharpDX.OrthographicCamera;
using Point = System.Windows.Point;
using Rectangle = Autodesk.Revit.DB.Rectangle;
using Visibility = System.Windows.Visibility;

/// <summary>
/// ViewportFitter.
/// </summary>
/// <summary xml:lang="en-US">
/// Synchronizes the projections of the Revit viewport and the WPF viewport.
/// </summary>
internal sealed class ViewportFitter : IDisposable
{
    #region Fields
    private IntermediateWindowViewModel _viewModel;
    private Action _action;
    private UIDocument _uiDocument;
    public static Rectangle ScreenRect;
    private bool _isDisposed;
    private DispatcherOperation _dispatcherOperation;
    private long _lastRenderTimestamp;
    private System.Windows.Media.RectangleGeometry _clipGeometry;
    /// <summary>
    /// Corners of a unit box in Revit model coordinates, used as probe points. FitCamera projects
    /// them through the WPF viewport and through the Revit zoom mapping, then compares the
    /// resulting footprints. Dispose empties the collection.
    /// </summary>
    private IEnumerable<XYZ> _corners = new BoundingBoxXYZ
    {
        Min = new XYZ(0, 0, 0), Max = new XYZ(1, 1, 1)
    }.GetPoints(true);

    /// <summary>
    /// Camera moves shorter than this many model units are skipped.
    /// </summary>
    private double _epsilon = 0.00001;
    private Rect _chachedViewportRect = new Rect();

    /// <summary>
    /// Serialises access to _dispatcherOperation between RequestRender and ReleaseResources.
    /// </summary>
    private readonly object _actionLocker = new object();

    /// <summary>
    /// Read only in the pinned branch of FitCamera. It holds the view id and zoom diagonal from the
    /// previous fit, so a change of view or zoom can be detected.
    /// </summary>
    private ElementId _chachedViewElementId = ElementId.InvalidElementId;
    private double _chachedViewScale = -1;

    public static double BaseScale = 1.0;
    private static readonly long TimerFrequency = Stopwatch.Frequency;
    #endregion

    /// <summary>
    /// Creates the ViewportFitter.
    /// </summary>
    public ViewportFitter(UIDocument revitDocument, IntermediateWindowViewModel viewModel)
    {
        _uiDocument = revitDocument;
        _viewModel = viewModel;
    }

    #region Methods
    /// <summary>
    /// Stores an Action for the viewport updates.
    /// </summary>
    /// <param name="action">Action</param>
    public void QueueAction(Action action)
    {
        if (_isDisposed)
        {
            return;
        }

        // Overwrites any earlier action. The job queued by RequestRender runs it after each fit
        // until another action replaces it. It is ignored after disposal.
        _action = action;
    }

    /// <summary>
    /// Synchronizes the projections of the Revit viewport and the WPF viewport.
    /// </summary>
    public void RequestRender()
    {
        if (_isDisposed)
        {
            return;
        }

        // Nothing is queued when no window or dispatcher is available.
        var wpfDispatcher = _viewModel?.Window?.Dispatcher;
        if (wpfDispatcher == null)
        {
            return;
        }

        lock (_actionLocker)
        {
            // A job still pending is aborted, so that rapid requests result in a single fit with
            // the latest state. Exceptions from Abort are swallowed.
            if (_dispatcherOperation != null && _dispatcherOperation.Status == DispatcherOperationStatus.Pending)
            {
                try
                {
                    _dispatcherOperation.Abort();
                }
                catch
                {
                    // ignored
                }
            }

            // Camera and viewport belong to the WPF thread, so the work is marshalled there at
            // Render priority.
            _dispatcherOperation = wpfDispatcher.InvokeAsync(() =>
            {
                var viewVolumePinnedTo3DView = false;

                // The active view is resolved when the job runs, not when it was requested.
                var activeView = _uiDocument.ActiveGraphicalView;
                Func<UIView, bool> viewFilter = uiView => uiView.ViewId.Equals(activeView.Id);

                IList<XYZ> zoomCorners = new List<XYZ>();
                try
                {
                    // FirstOrDefault yields null when no open UIView shows the active view, and
                    // the next call then throws. The catch leaves zoomCorners empty and also
                    // leaves ScreenRect and the cached rectangle unchanged.
                    var uiView = _uiDocument.GetOpenUIViews().FirstOrDefault(viewFilter);
                    zoomCorners = uiView.GetZoomCorners();
                    // ScreenRect is static, so every instance shares the last window rectangle
                    // read. The converted Rect is cached and passed to FitCamera as the Revit
                    // screen area.
                    ScreenRect = uiView.GetWindowRectangle();
                    _chachedViewportRect = ScreenRect.ToRect(true);
                }
                catch
                {
                    //ignore
                }

                if (zoomCorners.Count != 0)
                {
                    // The local flag is false here, so FitCamera takes its unpinned branch.
                    FitCamera(zoomCorners, _chachedViewportRect, viewVolumePinnedTo3DView);
                }

                // Runs after the fit step, even when zoom corners were unavailable, and runs again
                // on every later render while it is stored.
                _action?.Invoke();
            }, DispatcherPriority.Render);
        }
    }

    private void FitCamera(IList<XYZ> zoomCorners, Rect rectangle, bool viewVolumePinnedTo3DView)
    {
        // A non-orthographic camera is left untouched.
        var orthographicCamera = _viewModel.Camera as OrthographicCamera;
        if (orthographicCamera == null)
        {
            return;
        }

        // Built from the Revit view with X and Y swapped. The camera's directions are reassigned
        // only when a component differs.
        var upDirection = new System.Windows.Media.Media3D.Vector3D(_uiDocument.ActiveGraphicalView.UpDirection.Y, _uiDocument.ActiveGraphicalView.UpDirection.X, _uiDocument.ActiveGraphicalView.UpDirection.Z);
        var lookDirection = new System.Windows.Media.Media3D.Vector3D(_uiDocument.ActiveGraphicalView.ViewDirection.Y, _uiDocument.ActiveGraphicalView.ViewDirection.X, _uiDocument.ActiveGraphicalView.ViewDirection.Z);
        if (!orthographicCamera.UpDirection.X.Equals(upDirection.X)
            || !orthographicCamera.UpDirection.Y.Equals(upDirection.Y)
            || !orthographicCamera.UpDirection.Z.Equals(upDirection.Z))
        {
            orthographicCamera.UpDirection = upDirection;
        }

        if (!orthographicCamera.LookDirection.X.Equals(lookDirection.X)
            || !orthographicCamera.LookDirection.Y.Equals(lookDirection.Y)
            || !orthographicCamera.LookDirection.Z.Equals(lookDirection.Z))
        {
            orthographicCamera.LookDirection = lookDirection;
        }

        var projectedPoints = new List<Point>();
        foreach (var vertex in _corners)
        {
            var clipSpace = new Point(double.NaN, double.NaN);

            try
            {
                // Projects a probe point to viewport pixels. A failure of any point, whether
                // thrown or NaN, ends the fit before the scale or offset changes.
                clipSpace = _viewModel.Window.Viewport.Project(vertex.ToPoint3D());
            }
            catch (Exception)
            {
            }
            if (double.IsNaN(clipSpace.X) || double.IsNaN(clipSpace.Y))
            {
                return;
            }

            projectedPoints.Add(clipSpace);
        }

        // Pixel bounding box of the WPF projections. The left-top corner uses the largest Y, and
        // viewportWidth is the diagonal length of the box.
        var minimumX = double.MaxValue;
        var maximumX = double.MinValue;
        var minimumY = double.MaxValue;
        var maximumY = double.MinValue;

        foreach (var point in projectedPoints)
        {
            if (point.X < minimumX)
            {
                minimumX = point.X;
            }

            if (point.X > maximumX)
            {
                maximumX = point.X;
            }

            if (point.Y < minimumY)
            {
                minimumY = point.Y;
            }

            if (point.Y > maximumY)
            {
                maximumY = point.Y;
            }
        }

        var viewportLeftTop = new Point(minimumX, maximumY);
        var viewportRightBottom = new Point(maximumX, minimumY);
        var viewportWidth = viewportLeftTop.CalculateDistance(viewportRightBottom);

        #region ScreenCoordinates
        var viewRevitScreenCoordinates = new List<Point>();
        #endregion

        #region TransformToScreenPoint
        foreach (var vertex in _corners)
        {
            // Maps the same probe points into the cached Revit window rectangle through the view's
            // zoom corners.
            viewRevitScreenCoordinates.Add(CoordinationUtils.TransformToScreenPoint(zoomCorners, rectangle: rectangle, view: _uiDocument.ActiveGraphicalView, revitPoint: vertex));
        }

        #endregion
        minimumX = double.MaxValue;
        maximumX = double.MinValue;
        minimumY = double.MaxValue;
        maximumY = double.MinValue;

        foreach (var point in viewRevitScreenCoordinates)
        {
            if (point.X < minimumX)
            {
                minimumX = point.X;
            }

            if (point.X > maximumX)
            {
                maximumX = point.X;
            }

            if (point.Y < minimumY)
            {
                minimumY = point.Y;
            }

            if (point.Y > maximumY)
            {
                maximumY = point.Y;
            }
        }

        var leftTop = new Point(minimumX, maximumY);
        var rightBottom = new Point(maximumX, minimumY);

        // Diagonal of the Revit zoom window in model units, taken from the first two zoom corners.
        // It is cached below for the pinned comparison.
        var chachedViewWidth = zoomCorners[0].DistanceTo(zoomCorners[1]);
        // Pinned mode rescales only when the view id or the zoom diagonal differs from the cached
        // values, and hides the viewport during that pass. Otherwise it makes the viewport visible
        // again.
        if (viewVolumePinnedTo3DView)
        {
            var isNotEquealViewsDimensions = Math.Round(_chachedViewScale, 9) != Math.Round(chachedViewWidth, 9)
                                             || !(_chachedViewElementId).Equals(_uiDocument.ActiveGraphicalView.Id);
            if (isNotEquealViewsDimensions)
            {
                var rectChangedFactor = viewportWidth / leftTop.CalculateDistance(rightBottom);
                orthographicCamera.Width *= rectChangedFactor;
                if (!_viewModel.Window.Viewport.Visibility.Equals(Visibility.Hidden))
                {
                    _viewModel.Window.Viewport.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                if (!_viewModel.Window.Viewport.Visibility.Equals(Visibility.Visible))
                {
                    _viewModel.Window.Viewport.Visibility = Visibility.Visible;
                }
            }
        }
        else
        {
            // Scale factor is the WPF diagonal over the Revit diagonal. For example, 150 px
            // against 300 px gives 0.5, which halves Width, so the probe box draws twice as large
            // in WPF, as it does in Revit.
            var rectChangedFactor = viewportWidth / leftTop.CalculateDistance(rightBottom);
            orthographicCamera.Width *= rectChangedFactor;
        }

        // Updated on every fit, pinned or not.
        _chachedViewElementId = _uiDocument.ActiveGraphicalView.Id;
        _chachedViewScale = chachedViewWidth;
        // Offsets between the two footprints' left-top corners, adjusted by the window border and
        // expressed as fractions of window width and height. The vertical fraction is negated
        // because screen Y increases downward.
        var widthDelta = viewportLeftTop.X - leftTop.X + _viewModel.Window.BorderThickness.Left;
        var heightDelta = viewportLeftTop.Y - leftTop.Y + _viewModel.Window.BorderThickness.Bottom;
        var widthDeltaRelative = widthDelta / _viewModel.Window.ActualWidth;
        var heightDeltaRelative = -heightDelta / _viewModel.Window.ActualHeight;

        // The orthographic view height equals Width times height over width, hence the ratio on
        // the vertical term. For example, an 800x600 window with a heightDelta of -60 px gives
        // 0.1, and with Width 40 the move is 0.1 × 40 × 0.75 = 3 units along upDirection.
        var yXRatio = _viewModel.Window.ActualHeight / _viewModel.Window.ActualWidth;
        var translationForWidth = System.Windows.Media.Media3D.Vector3D.CrossProduct(lookDirection, upDirection) * widthDeltaRelative * orthographicCamera.Width;
        var translationForHeight = upDirection * heightDeltaRelative * orthographicCamera.Width * yXRatio;

        var move3DBy = translationForWidth + translationForHeight;

        if (move3DBy.Length >= _epsilon)
        {
            orthographicCamera.Position += move3DBy;
        }
    }

    /// <inheritdoc />
    public void Dispose()
    {
        ReleaseResources(true);
        GC.SuppressFinalize(this);
    }

    private void ReleaseResources(bool disposing)
    {
        // Repeated disposal is a no-op.
        if (_isDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Aborts any queued job under the lock RequestRender uses, so a fit cannot be queued
            // in between.
            lock (_actionLocker)
            {
                try
                {
                    if (_dispatcherOperation != null && _dispatcherOperation.Status == DispatcherOperationStatus.Pending)
                    {
                        _dispatcherOperation.Abort();
                    }
                }
                catch
                {
                    // ignored
                }

                _dispatcherOperation = null;
            }

            _action = null;

            // Clears the probe points and cached rectangle along with the stored action.
            _corners = Array.Empty<XYZ>();
            _chachedViewportRect = new Rect();
        }

        // Dropped regardless of disposing. Afterwards QueueAction and RequestRender return
        // immediately.
        _viewModel = null;
        _uiDocument = null;
        _isDisposed = true;
    }
    #endregion
}
