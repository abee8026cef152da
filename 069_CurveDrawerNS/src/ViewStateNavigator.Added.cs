using System.Linq;
using DB = Autodesk.Revit.DB;
using UI = Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

// The other half of ViewStateNavigator: how a view is kept and given back.
internal sealed partial class ViewStateNavigator
{
    private UI.UIDocument uiDocument;

    /// <summary>
    /// Plan, section, elevation and 3D views keep their zoom (and a 3D view its orientation); any
    /// other view (a sketch or drafting view) keeps only itself and its zoom.
    /// </summary>
    private ViewState GetViewState(DB.View view)
    {
        return view is DB.ViewPlan || view is DB.ViewSection || view is DB.View3D
            ? ViewState.ActiveView
            : ViewState.SpecificSketchView;
    }

    private void SaveActiveView(DB.View3D view3D, UI.UIDocument activeUIDocument)
    {
        SaveSketchView(activeUIDocument);
        this.orientation = view3D?.GetOrientation();
    }

    private void SaveSketchView(UI.UIDocument activeUIDocument)
    {
        this.uiDocument = activeUIDocument;
        this.uiView = activeUIDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId == this.savedActiveView.Id);
        this.viewCorners = this.uiView?.GetZoomCorners();
    }

    /// <summary>
    /// Makes the saved view active again, turns a 3D view back to its orientation and zooms to the
    /// saved corners.
    /// </summary>
    private void RestoreActiveView()
    {
        if (this.orientation != null && this.savedActiveView is DB.View3D view3D) view3D.SetOrientation(this.orientation);
        RestoreSketchView();
    }

    private void RestoreSketchView()
    {
        if (this.uiDocument is null || this.savedActiveView is null || !this.savedActiveView.IsValidObject) return;
        if (this.uiDocument.ActiveView?.Id != this.savedActiveView.Id) this.uiDocument.ActiveView = this.savedActiveView;
        if (this.uiView != null && this.viewCorners != null && this.viewCorners.Count == 2)
            this.uiView.ZoomAndCenterRectangle(this.viewCorners[0], this.viewCorners[1]);
    }
}
