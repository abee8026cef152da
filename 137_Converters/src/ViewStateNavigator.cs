/*
 * Records the active graphical view and its kind from GetView, then saves it. A 3D view is saved
 * as a 3D view, and a view of kind Other is saved as the active view. Restore dispatches on the
 * recorded kind and discards any exception, so Save must run first. For any other kind, nothing is
 * saved or restored.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using EnvExtractSurfaceContours.Entities.ViewNavigatorNS;

internal sealed partial class ViewStateNavigator : IViewNavigator
{
  private UIView _uiView;
  private System.Collections.Generic.IList<XYZ> _eyeOriginOrientation;
  private ViewOrientation3D _viewOrientation;
  private ViewKind _targetView;
  private View _view;

  public void Save(UIDocument uiDocument)
  {
    _view = uiDocument.ActiveGraphicalView;
    _targetView = GetView(_view);

    switch (_targetView)
    {
      case ViewKind.View3D:
        Save(_view as View3D, uiDocument);
        break;
      case ViewKind.Other:
        SaveActiveView(uiDocument);
        break;
    }
  }

  public void Restore()
  {
    // Exceptions are discarded so that a failed restore never reaches the caller.
    try
    {
      switch (_targetView)
      {
        case ViewKind.View3D:
          RestoreView3D();
          break;
        case ViewKind.Other:
          RestoreActiveView();
          break;
      }
    }
    catch (Exception)
    {
    }
  }
}
