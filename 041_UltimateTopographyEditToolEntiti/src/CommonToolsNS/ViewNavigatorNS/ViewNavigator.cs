/*
 * Saves the zoom state of the active graphical view and later puts it back. Save sorts the view as
 * View3D or not; for a 3D view it also stores the orientation. In both cases it finds the open
 * UIView that shows the active view and keeps its zoom corners. Restore branches on the saved type
 * and swallows any exception, so a restore that fails changes nothing and reports nothing. Restore
 * relies on state from the most recent Save.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS
{
    internal partial class ViewNavigator : IViewNavigator
    {
        private enum SaveType
        {
            View3D,
            Ortho
        }

        private UIView _uiview;
        private IList<XYZ> _corners;
        private ViewOrientation3D _savedOrientation;
        private SaveType _saveType;
        private View _view;

        public void Save(UIDocument uidoc)
        {
            _view = uidoc.ActiveGraphicalView;
            // Any view that is not a View3D, such as a plan or section, takes the Ortho path.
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

            if (_uiview == null)
            {
                return;
            }

            // If reading the corners throws, they are set to null, and RestoreOrtho then returns
            // without zooming.
            try
            {
                _corners = _uiview.GetZoomCorners();
            }
            catch
            {
                _corners = null;
            }
        }

        private void Save3DViewSettings(View3D view3D, UIDocument uidoc)
        {
            _savedOrientation = view3D.GetOrientation();
            _uiview = GetActiveUIView(uidoc);

            if (_uiview == null)
            {
                return;
            }

            _corners = _uiview.GetZoomCorners();
        }

        private SaveType GetSaveType(View view)
        {
            return view is View3D ? SaveType.View3D : SaveType.Ortho;
        }

        private UIView GetActiveUIView(UIDocument uiDoc)
        {
            // Finds the open window by matching the active view's id; this gives null when no open
            // UIView shows that view.
            return uiDoc.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(uiDoc.ActiveGraphicalView.Id));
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
            catch
            {
            }
        }

        private void RestoreOrtho()
        {
            if (_corners == null)
            {
                return;
            }

            UIView uiView = _uiview;
            if (uiView == null)
            {
                return;
            }

            // The two corners from GetZoomCorners are opposite corners of the saved visible area;
            // zooming to that rectangle brings back the earlier extent on the UIView captured at
            // Save.
            uiView.ZoomAndCenterRectangle(_corners[0], _corners[1]);
        }
    }
}
