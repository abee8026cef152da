/*
 * Records the active graphical view and its mode. For a 3D projection or a plan, it passes the
 * view to the matching save routine, and Restore later calls the matching restore routine. Restore
 * relies on the mode from the last Save, so Save must run first. Views of any other mode are
 * neither saved nor restored.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ViewNavigator : IViewNavigator
{
    private UIView _uiView;

    private IList<XYZ> _vertices;

    private ViewOrientation3D _viewOrientation;

    private NavigatorMode _mode;

    private View _view;


    public void Save(UIDocument uiDocument)
    {
        _view = uiDocument.ActiveGraphicalView;

        _mode = GetMode(_view);

        switch (_mode)
        {
            case NavigatorMode.Projection:

                Save3DView(_view as View3D, uiDocument);

                break;

            case NavigatorMode.Plan:

                SaveViewPlan(uiDocument);

                break;
        }
    }

    public void Restore()
    {

        switch (_mode)
        {
            case NavigatorMode.Projection:

                Restore3DView();

                break;

            case NavigatorMode.Plan:

                RestoreViewPlan();

                break;
        }
    }
}
