/*
 * Saves the camera state of the active Revit view and later puts it back. Save classifies the
 * active graphical view as 3D or 2D. It stores the zoom corners of the open UIView that shows it
 * and, for a View3D, its orientation. Restore reads the same fields to reapply the orientation and
 * zoom, so it only has an effect after a Save on the same instance.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace ImportList.Common;

public class ViewNavigator
{
    UIView uiView;
    /// <summary>
    /// Two opposite corners of the visible area, read on Save and passed as the first and second
    /// points to ZoomAndCenterRectangle on Restore.
    /// </summary>
    IList<XYZ> zoomCorners;
    ViewOrientation3D viewOr3d;
    ViewMode viewType;
    View view;

    public ViewNavigator() { }

    public void Save(UIDocument uidoc)
    {
        view = uidoc.ActiveGraphicalView;
        // Any view that is not a View3D is classed as View2D, so the default branches in Save and
        // Restore are not reached.
        viewType = GetViewType(view);

        switch (viewType)
        {
            case ViewMode.Viewport3D:
                Save(view as View3D, uidoc);
                break;
            case ViewMode.View2D:
                Save(uidoc);
                break;
            default:
                break;
        }
    }

    void Save(UIDocument uidoc)
    {
        uiView = GetUiView(uidoc);
        if (uiView == null)
            return;

        zoomCorners = uiView.GetZoomCorners();
    }

    void Save(View3D viewactual, UIDocument uidoc)
    {
        viewOr3d = viewactual.GetOrientation();

        uiView = GetUiView(uidoc);
        if (uiView == null)
            return;

        zoomCorners = uiView.GetZoomCorners();
    }

    ViewMode GetViewType(View viewActual)
    {
        ViewMode vtp = (viewActual is View3D) ? ViewMode.Viewport3D : ViewMode.View2D;
        return vtp;
    }

    UIView GetUiView(UIDocument uIDocument)
    {
        // Matches against the document's active view at the moment of the call. It returns null
        // when no open window shows that view, and then Save stores no corners and Restore skips
        // the zoom.
        var uiView = uIDocument.GetOpenUIViews().FirstOrDefault(e => e.ViewId == uIDocument.ActiveGraphicalView.Id);
        return uiView;
    }

    public void Restore()
    {
        // Before any Save, viewType holds the enum default Viewport3D while view and uiView are
        // null, so this call changes nothing.
        switch (viewType)
        {
            case ViewMode.Viewport3D:
                RestViewViewSettingsFor3DView();
                break;
            case ViewMode.View2D:
                RestViewViewSettingsFor2DView();
                break;
            default:
                break;
        }

    }

    void RestViewViewSettingsFor2DView()
    {
        if (uiView == null)
            return;
        uiView.ZoomAndCenterRectangle(zoomCorners[0], zoomCorners[1]);
    }

    void RestViewViewSettingsFor3DView()
    {
        if (view is View3D locView3b)
        {
            // The stored orientation is set before zooming so that the saved rectangle is applied
            // to the restored camera.
            locView3b.SetOrientation(viewOr3d);
        }

        if (uiView == null)
            return;
        uiView.ZoomAndCenterRectangle(zoomCorners[0], zoomCorners[1]);
    }

    private enum ViewMode
    {
        Viewport3D,
        View2D
    }
}
