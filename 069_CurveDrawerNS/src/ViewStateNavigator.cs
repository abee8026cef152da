/*
 * Saves the active graphical view and later restores it, choosing between an active-view path and
 * a sketch-view path by the state recorded at save time. Save must run before Restore for the
 * restore to reflect a real view.
 */
using System.Collections.Generic;
using System.Windows;

using DB = Autodesk.Revit.DB;
using UI = Autodesk.Revit.UI;

using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class ViewStateNavigator : IViewNavigator
{
    private UI.UIView uiView;
    private IList<DB.XYZ> viewCorners;
    private DB.ViewOrientation3D orientation;
    private ViewState viewState;
    private DB.View savedActiveView;

    public ViewStateNavigator() { }

    public void Save(UI.UIDocument activeUIDocument)
    {
        this.savedActiveView = activeUIDocument.ActiveGraphicalView;
        this.viewState = GetViewState(this.savedActiveView);
        bool flag = this.viewState == ViewState.ActiveView;
        if (flag)
        {
            // Cast with as, so a view that is not a View3D reaches SaveActiveView as null.
            SaveActiveView(this.savedActiveView as DB.View3D, activeUIDocument);
        }
        else
        {
            bool flag2 = this.viewState == ViewState.SpecificSketchView;
            if (flag2)
            {
                SaveSketchView(activeUIDocument);
            }
        }
    }

    public void Restore()
    {
        // Restore relies on the state from the last Save; before any Save, viewState holds its
        // default, ActiveView, the enum's first member.
        bool flag = this.viewState == ViewState.ActiveView;
        if (flag)
        {
            RestoreActiveView();
        }
        else
        {
            bool flag2 = this.viewState == ViewState.SpecificSketchView;
            if (flag2)
            {
                RestoreSketchView();
            }
        }
    }

    private enum ViewState
    {
        ActiveView,
        SpecificSketchView
    }
}
