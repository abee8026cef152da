/*
 * Records the active graphical view's camera state so it can be put back later. Save stores the
 * view and its kind, the orientation for 3D views, and the zoom corners of the matching open UI
 * view. Restore reapplies them, so it relies on Save having run first. Before any Save, the kind
 * defaults to ThreeDimensional and Restore returns because no view is held.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeZa.InterfaceTools.ViewNavigatorNS;
using System.Collections.Generic;
using System.Linq;

internal sealed class ViewNavigator : IViewNavigator
{
    private UIView _uiView;
    private IList<XYZ> _zoomCorners;
    private ViewOrientation3D _orientation;
    private ViewKind _viewKind;
    private View _view;

    public void Save(UIDocument uiDoc)
    {
        _view = uiDoc.ActiveGraphicalView;

        _viewKind = GetViewKind(_view);
        switch (_viewKind)
        {
            case ViewKind.ThreeDimensional:
                Save3DView(_view as View3D, uiDoc);
                break;
            case ViewKind.Planar:
                SavePlanarView(uiDoc);
                break;
        }
    }



    private void SavePlanarView(UIDocument uiDoc)
    {
        _uiView = GetActiveUIView(uiDoc);
        if (_uiView == null)
        {
            return;
        }
        _zoomCorners = _uiView.GetZoomCorners();
    }



    private void Save3DView(View3D view, UIDocument uiDoc)
    {
        _orientation = view.GetOrientation();

        _uiView = GetActiveUIView(uiDoc);
        if (_uiView == null)
        {
            return;
        }
        _zoomCorners = _uiView.GetZoomCorners();
    }



    private ViewKind GetViewKind(View view)
    {
        if (view is View3D)
        {
            return ViewKind.ThreeDimensional;
        }
        else
        {
            return ViewKind.Planar;
        }
    }



    private UIView GetActiveUIView(UIDocument uiDoc)
    {
        // Finds the open UI view whose id matches the active view. When none is open this is null,
        // so zoom is neither saved nor restored.
        return uiDoc.GetOpenUIViews().FirstOrDefault(a => a.ViewId == uiDoc.ActiveGraphicalView.Id);
    }


    public void Restore()
    {
        switch (_viewKind)
        {
            case ViewKind.ThreeDimensional:
                Restore3DView();
                break;
            case ViewKind.Planar:
                RestorePlanarView();
                break;
        }
    }



    private void RestorePlanarView()
    {
        if (_uiView == null)
        {
            return;
        }
        // The two points are the diagonal corners returned by GetZoomCorners, reapplied as the
        // zoom rectangle.
        _uiView.ZoomAndCenterRectangle(_zoomCorners[0], _zoomCorners[1]);
    }



    private void Restore3DView()
    {
        var view3D = _view as View3D;
        // Returns when the saved view is not a 3D view or is locked, so no orientation is set on a
        // locked view and its zoom is left unchanged too.
        if (view3D?.IsLocked != false)
        {
            return;
        }
        view3D?.SetOrientation(_orientation);

        if (_uiView is null)
        {
            return;
        }
        _uiView.ZoomAndCenterRectangle(_zoomCorners[0], _zoomCorners[1]);
    }

    private enum ViewKind
    {
        ThreeDimensional,
        Planar
    }
}
