/*
 * Remembers the active graphical view's zoom rectangle, and for 3D views also its camera
 * orientation, so that Restore can return to them. Save must run before Restore. Restore works on
 * the view captured during Save, not on the view that is active at restore time. A locked 3D view
 * is left unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace NordeZa.InterfaceTools.ViewNavigatorNS
{
  internal class ViewNavigator : IViewNavigator
  {
    private enum SaveType
    {
      /// <summary>
      /// 3D-view is inside
      /// </summary>
      View3D,

      /// <summary>
      /// Plan, section, sheet, schedule etc
      /// </summary>
      Ortho,
    }
    /// <summary>
    /// Stays null when no open UIView matches the active view; the restore steps then skip zooming.
    /// </summary>
    private UIView _uiview;
    private IList<XYZ> _corners;
    private ViewOrientation3D _savedOrientation;
    private SaveType _saveType;
    private View _view;

    public void Save(UIDocument uidoc)
    {
      _view = uidoc.ActiveGraphicalView;
      _saveType = GetSaveType(_view);
      switch (_saveType)
      {
        case SaveType.View3D:
          Save3DViewSettings(_view as View3D, uidoc);
          break;
        case SaveType.Ortho:
          SaveOrthoSettings(uidoc);
          break;
      }
    }

    private void SaveOrthoSettings(UIDocument uidoc)
    {
      _uiview = GetActiveUIView(uidoc);
      if (_uiview == null) return;
      // GetZoomCorners returns two opposite corners of the visible rectangle, which
      // ZoomAndCenterRectangle uses unchanged on restore.
      _corners = _uiview.GetZoomCorners();
    }

    private void Save3DViewSettings(View3D view3D, UIDocument uidoc)
    {
      // The orientation is read before the UIView lookup, so it is kept even when no UIView is
      // found.
      _savedOrientation = view3D.GetOrientation();
      _uiview = GetActiveUIView(uidoc);
      if (_uiview == null) return;
      _corners = _uiview.GetZoomCorners();
    }

    private SaveType GetSaveType(View view)
    {
      return view is View3D ? SaveType.View3D : SaveType.Ortho;
    }

    private UIView GetActiveUIView(UIDocument uiDoc)
    {
      // Finds the open UIView whose ViewId equals the id of the current active graphical view.
      return uiDoc.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(uiDoc.ActiveGraphicalView.Id));
    }

    public void Restore()
    {
      // Without an earlier Save, _saveType defaults to View3D and _view is null, so
      // Restore3DView's pattern check fails and nothing happens.
      switch (_saveType)
      {
        case SaveType.View3D:
          Restore3DView();
          break;
        case SaveType.Ortho:
          RestoreOrtho();
          break;
      }
    }

    private void RestoreOrtho()
    {
      _uiview?.ZoomAndCenterRectangle(_corners[0], _corners[1]);
    }

    private void Restore3DView()
    {
      // The pattern needs the saved view to be an unlocked View3D; a locked view keeps both its
      // orientation and its zoom.
      if (_view is View3D {IsLocked: false} viewing3D)
      {
        viewing3D.SetOrientation(_savedOrientation);
        _uiview?.ZoomAndCenterRectangle(_corners[0], _corners[1]);
      }
    }
  }
}
