/*
 * Remembers the active graphical view's camera and zoom and puts them back later. SaveViewState
 * records the view, classifies it as 3D or plan, and stores the 3D orientation where it applies.
 * It also takes the zoom corners from the open UI view that shows the active view.
 * RestoreViewState replays that orientation and zoom, so SaveViewState must run first.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class ViewZoomKeeper
{
    #region Fields

    private UIView _zoomView;
    private IList<XYZ> _zoomCorners;
    private ViewOrientation3D _viewOrientation;
    private ViewKind _viewMode;
    private View _activeView;

    #endregion

    #region Interface methods

    public void SaveViewState(UIDocument uidoc)
    {
        _activeView = uidoc.ActiveGraphicalView;
        _viewMode = GetViewMode(_activeView);

        switch (_viewMode)
        {
            case ViewKind.View3d:
                SaveDataFor3DView(_activeView as View3D, uidoc);
                break;
            case ViewKind.ViewPlan:
                SaveDataForPlanView(uidoc);
                break;
            default:
                break;
        }
    }

    private void SaveDataForPlanView(UIDocument uiDocument)
    {
        _zoomView = GetZoomViewFromUiDocument(uiDocument);
        if (_zoomView == null) return;
        _zoomCorners = _zoomView.GetZoomCorners();
    }

    private void SaveDataFor3DView(View3D view3d, UIDocument uidoc)
    {
        _viewOrientation = view3d.GetOrientation();

        _zoomView = GetZoomViewFromUiDocument(uidoc);
        if (_zoomView == null) return;
        _zoomCorners = _zoomView.GetZoomCorners();
    }

    private ViewKind GetViewMode(View activeView)
    {
        // Any view that is not a View3D, such as a section, counts as a plan, so its zoom is saved
        // and restored too.
        return activeView is View3D ? ViewKind.View3d : ViewKind.ViewPlan;
    }

    private UIView GetZoomViewFromUiDocument(UIDocument uiDocument)
    {
        // Null when the active view has no open UI view; then no corners are saved, and restoring
        // skips the zoom.
        return uiDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(uiDocument.ActiveGraphicalView.Id));
    }

    public void RestoreViewState()
    {
        if (_viewMode == ViewKind.View3d)
            Reset3dViewZoom();

        if (_viewMode == ViewKind.ViewPlan)
            ResetPlanViewZoom();
    }

    private void ResetPlanViewZoom()
    {
        // GetZoomCorners returns two opposite corners, and zooming to them recreates the saved
        // extent.
        _zoomView?.ZoomAndCenterRectangle(_zoomCorners[0], _zoomCorners[1]);
    }

    private void Reset3dViewZoom()
    {
        // The orientation is applied before zooming, so the saved corners are framed in the
        // restored camera.
        if (_activeView is View3D) ((View3D)_activeView).SetOrientation(_viewOrientation);
        _zoomView?.ZoomAndCenterRectangle(_zoomCorners[0], _zoomCorners[1]);
    }

    #endregion

    #region Types

    private enum ViewKind
    {
        View3d,
        ViewPlan
    }

    #endregion
}
