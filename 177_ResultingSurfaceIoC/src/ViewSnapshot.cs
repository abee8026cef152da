using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;
using ViewState = WizardPickObjects.ViewState; // the same view keeper, held whole in 052

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class ViewSnapshot : IDocumentHandler
{
    /// <summary>
    /// Fields only; the empty constructor sets none of them, so each stays null until assigned
    /// elsewhere.
    /// </summary>
    private UIView uiView;
    private IList<XYZ> viewCorners;
    private ViewOrientation3D orientation;
    private ViewState state;
    private View view;

    public ViewSnapshot()
    {
    }

    /// <summary>
    /// Keeps the active view with its zoom and, for a 3D view, its orientation (before the session's group is rolled back).
    /// </summary>
    public void Handle(UIDocument document)
    {
        view = document.ActiveView;
        uiView = document.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(view.Id));
        viewCorners = uiView?.GetZoomCorners();
        orientation = (view as View3D)?.GetOrientation();
    }

    /// <summary>
    /// Makes the kept view active again, with its zoom and orientation (after the rollback).
    /// </summary>
    public void Handle()
    {
        if (view?.IsValidObject != true)
            return;
        new UIDocument(view.Document).ActiveView = view;
        if (orientation != null && view is View3D view3D)
            view3D.SetOrientation(orientation);
        if (viewCorners?.Count > 1)
            uiView?.ZoomAndCenterRectangle(viewCorners[0], viewCorners[1]);
    }
}
