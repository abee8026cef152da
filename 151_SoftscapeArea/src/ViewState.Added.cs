namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// The view a pick leaves: SketchPointExtraction captures the active view's zoom (and a 3D view's
/// orientation) before it rolls back its changes, and restores them afterwards. Failures on either
/// side leave the view as it is.
/// </summary>
sealed partial class ViewState
{
    public void Capture(UIDocument uiDocument)
    {
        try
        {
            currView = uiDocument.ActiveGraphicalView;
            vData = currView is View3D ? ViewSettings.View3D : ViewSettings.ViewPlan;
            if (currView is View3D view3D)
            {
                prevOri = view3D.GetOrientation();
            }
            // No open window of the view means no zoom to keep.
            win = uiDocument.GetOpenUIViews().FirstOrDefault(uiView => uiView.ViewId.Equals(currView.Id));
            vecs = win?.GetZoomCorners();
        }
        catch (System.Exception)
        {
        }
    }

    public void Restore()
    {
        try
        {
            // A locked 3D view keeps its orientation; the zoom is set after it, in the restored camera.
            if (vData == ViewSettings.View3D && currView is View3D view3D && !view3D.IsLocked && prevOri != null)
            {
                view3D.SetOrientation(prevOri);
            }
            if (win != null && vecs != null && vecs.Count > 1)
            {
                win.ZoomAndCenterRectangle(vecs[0], vecs[1]);
            }
        }
        catch (System.Exception)
        {
        }
    }
}
