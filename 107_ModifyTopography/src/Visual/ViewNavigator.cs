/*
 * Records what the user was looking at and puts it back later. Save stores the active graphical
 * view, its orientation when it is a 3D view, and the zoom rectangle of its open UI window;
 * Restore reapplies them. Save must run first. Without it the type field keeps its default View3D
 * and both the view and the UI window are null, so Restore changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModifyTopography.Common.Settings;

namespace ModifyTopography.Visual 
{
    internal class ViewNavigator 
    {
        enum SaveType 
        { 
            View3D, 
            Ortho 
        }

        UIView _uiview;
        /// <summary>
        /// Opposite corners of the window's visible rectangle from GetZoomCorners, later passed
        /// back to ZoomAndCenterRectangle.
        /// </summary>
        IList<XYZ> _corners;
        ViewOrientation3D _savedOrientation;
        SaveType _saveType;
        View _view;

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

        void SaveOrthoSettings(UIDocument uidoc) 
        {
            _uiview = GetActiveUIView(uidoc);

            if (_uiview == null) return;
            _corners = _uiview.GetZoomCorners();
        }

        void Save3DViewSettings(View3D view3D, UIDocument uidoc)
        {
            _savedOrientation = view3D.GetOrientation();
            _uiview = GetActiveUIView(uidoc);

            if (_uiview == null) return;
            _corners = _uiview.GetZoomCorners();
        }       

        SaveType GetSaveType(View view) 
        {
            return view is View3D ? 
                SaveType.View3D : 
                SaveType.Ortho;
        }

        /// <summary>
        /// Returns the open UI window whose view id matches the active graphical view. It returns
        /// null when there is no active view, no window matches, or the lookup throws.
        /// </summary>
        UIView GetActiveUIView(UIDocument uiDoc) 
        {
            List<UIView> activeViews = uiDoc.GetOpenUIViews()
                .Where(x => x != null)
                .Where(x => x.IsValidObject).ToList();

            UIView activeView = null;

            try
            {
                if (uiDoc.ActiveGraphicalView != null)
                    activeView = activeViews.FirstOrDefault(x => x.ViewId.Equals(uiDoc.ActiveGraphicalView.Id));
                else 
                    return null;
            }
            catch (Exception) { }

            return activeView;
        }

        public void Restore() 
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

        void RestoreOrtho() 
        {
            if (_uiview == null) return;
            _uiview.ZoomAndCenterRectangle(_corners[0], _corners[1]);
        }

        void Restore3DView() 
        {
            // The orientation is restored only if the saved view is a 3D view, and the zoom
            // rectangle is then applied on top of it.
            if (_view is View3D view3d) 
                view3d.SetOrientation(_savedOrientation);
            
            if(_uiview == null) return;
            _uiview.ZoomAndCenterRectangle(_corners[0], _corners[1]);
        }
    }
}
