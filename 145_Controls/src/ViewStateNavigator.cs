using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Saves the state of the active view and restores it afterwards.
/// </summary>
internal sealed partial class ViewStateNavigator : IViewNavigator
{
    private UIView _uiView;
    private IList<XYZ> _viewCorners;
    private ViewOrientation3D _orientation;
    private ViewKind _viewKind;
    private View _view;

    public void Save(UIDocument uiDocument)
    {
        _view = uiDocument.ActiveGraphicalView;
        _viewKind = this.ProcessView(_view);

        // Views that are neither 3D nor planar save nothing beyond the view and its kind.
        switch (_viewKind)
        {
            case ViewKind.View3D:
                this.ProcessView(_view as View3D, uiDocument);
                return;
            case ViewKind.Planar:
                this.ProcessView(uiDocument);
                return;
        }
    }

    /// <summary>
    /// Restores according to the kind recorded by the last Save; if Save was never called, the
    /// default kind decides.
    /// </summary>
    public void Restore()
    {
        // Any failure while restoring is swallowed, so a changed or closed view does not abort the
        // caller.
        try
        {
            switch (_viewKind)
            {
                case ViewKind.View3D:
                    this.Restore3DOrientation();
                    break;
                case ViewKind.Planar:
                    this.ProcessView();
                    break;
            }
        }
        catch
        {
        }
    }
}
