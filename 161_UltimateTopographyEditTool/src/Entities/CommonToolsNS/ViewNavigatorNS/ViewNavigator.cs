/*
 * Saves the zoom of the active graphical view, plus its camera orientation when that view is 3D,
 * and later puts both back. Save must run before Restore. It records the view, its kind, the
 * matching open UIView and its zoom corners. Restore chooses a path by the saved kind. The 3D path
 * resets the orientation and then reuses the ortho path for the corners. Exceptions raised while
 * restoring are caught and ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS
{
   /// <inheritdoc />
   internal partial class ViewNavigator : IViewNavigator
   {
      private UIView _uiview;
      /// <summary>
      /// Corners returned by GetZoomCorners; only the first two are used as opposite corners of the
      /// rectangle to restore.
      /// </summary>
      private IList<XYZ> _corners;
      private ViewOrientation3D _savedOrientation;
      private SaveType _saveType;
      private View _view;

      public void Save(UIDocument uidoc)
      {
         _view = uidoc.ActiveGraphicalView;
         // Every view that is not a View3D, including plans, sections and sheets, takes the ortho
         // path.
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
         if (_uiview is null)
            return;

         try
         {
            _corners = _uiview.GetZoomCorners();
         }
         catch
         {
            // If the corners cannot be read, they are left null and RestoreOrtho then does
            // nothing.
            _corners = null;
         }
      }
      
      private void Save3DViewSettings(View3D view3D, UIDocument uidoc)
      {
         _savedOrientation = view3D.GetOrientation();
         _uiview = GetActiveUIView(uidoc);
         if (_uiview is null)
            return;

         _corners = _uiview.GetZoomCorners();
      }

      private SaveType GetSaveType(View view)
      {
         if (view is View3D)
            return SaveType.View3D;
         
         return SaveType.Ortho;
      }

      /// <summary>
      /// Finds the open UIView whose id matches the active graphical view. It returns null when no
      /// open UIView matches, and the save then stops before reading any corners.
      /// </summary>
      private UIView GetActiveUIView(UIDocument uiDoc)
      {
         return uiDoc.GetOpenUIViews()
            .FirstOrDefault(x => x.ViewId.Equals(uiDoc.ActiveGraphicalView.Id));
      }

      public void Restore()
      {
         try
         {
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
         catch { }
      }

      private void RestoreOrtho()
      {
         if (_corners is null)
            return;
         var uiview = _uiview;
         if (uiview is null)
            return;

         // Zooming to the same two corners re-centres the view on the rectangle that was visible
         // when Save ran.
         uiview.ZoomAndCenterRectangle(_corners[0], _corners[1]);
      }

      /// <summary>
      /// The saved orientation goes back on the saved 3D view, then its zoom corners as for the
      /// other views.
      /// </summary>
      private void Restore3DView()
      {
         if (_view is View3D view3D && _savedOrientation != null)
            view3D.SetOrientation(_savedOrientation);
         RestoreOrtho();
      }

      private enum SaveType
      {
         View3D,
         Ortho
      }
   }
}
