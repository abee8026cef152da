/*
 * Captures the active graphical view's state and puts it back later. Save stores the view and the
 * kind GetDraw3DState reports. It then saves the view and orientation for a 3D view, or the pan
 * state for a pan view, and nothing for any other kind. Restore branches on the same stored kind,
 * so it relies on a prior Save.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ViewStateSaver : IViewNavigator
{
    private UIView _activeUIView;
    private IList<XYZ> _savedOrigins;
    private Autodesk.Revit.DB.ViewOrientation3D _savedOrientation3D;
    private ViewStateKind _draw3DState;
    private Autodesk.Revit.DB.View _view;

    public void Save(UIDocument uiDoc)
    {
        _view = uiDoc.ActiveGraphicalView;
        _draw3DState = GetDraw3DState(_view);

        switch (_draw3DState)
        {
            case ViewStateKind.Draw3DView:
                SaveCurrentViewAndOrientation(_view as Autodesk.Revit.DB.View3D, uiDoc);
                break;

            case ViewStateKind.DrawPanView:
                SaveCurrentPanView(uiDoc);
                break;
        }
    }

    
    public void Restore()
    {
        // Every exception from restoring is caught and dropped, so a failed restore never reaches
        // the caller.
        try
        {
            switch (_draw3DState)
            {
                case ViewStateKind.Draw3DView:
                    RestoreCurrentViewAndOrientation();
                    break;

                case ViewStateKind.DrawPanView:
                    RestorePanView();
                    break;
            }
        }

        catch
        {
        }
    }
}
