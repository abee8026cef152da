using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The other half of ViewState (its callers' Save and Restore): the active view, its zoom corners
/// and, for a 3D view, its orientation are kept before a rollback and put back after it.
/// </summary>
internal sealed partial class ViewState
{
    public void Save(UIDocument uiDocument)
    {
        activeView = uiDocument?.ActiveView;
        if (activeView?.IsValidObject != true) { return; }
        uiview = uiDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId == activeView.Id);
        viewCorners = uiview?.GetZoomCorners();
        orientation = (activeView as View3D)?.GetOrientation();
    }

    public void Restore()
    {
        if (activeView?.IsValidObject != true) { return; }
        if (orientation != null && activeView is View3D view3D) view3D.SetOrientation(orientation);
        if (uiview != null && viewCorners?.Count == 2) uiview.ZoomAndCenterRectangle(viewCorners[0], viewCorners[1]);
    }
}
