/*
 * Captures the active graphical view's zoom and later puts it back. Save records the view, whether
 * it is 3D or 2D, the matching open UIView and its zoom corners, plus the camera orientation for
 * 3D views. Restore replays those fields, so it works only after Save has run on the same
 * instance.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ImportList.Common
{
    /// <summary>
    /// ViewNavigator using for save and restore current view zoom position.
    /// </summary>
    public partial class ViewNavigator
    {
        private UIView _uiView;
        private IList<XYZ> _zoomCorners;

        private ViewOrientation3D _viewOrientation3D;
        private ViewKind _viewType;
        private View _currentView;

        /// <summary>
        /// Constructs new instance for ViewNavigator class.
        /// </summary>
        public ViewNavigator()
        {
        }

        /// <summary>
        /// Save current document zoom.
        /// </summary>
        /// <param name="uidoc">UIDocument.</param>
        public void Save(UIDocument uidoc)
        {
            // Only the active graphical view is recorded; its kind decides which fields Save fills
            // and which path Restore takes.
            _currentView = uidoc.ActiveGraphicalView;

            _viewType = SetViewType(_currentView);
            switch (_viewType)
            {
                case ViewKind.View3D:
                    Save(_currentView as View3D, uidoc);
                    break;
                case ViewKind.View2D:
                    Save2DView(uidoc);
                    break;
            }
        }

        private void Save2DView(UIDocument uidoc)
        {
            _uiView = GetCurrentUIViewFromDoc(uidoc);
            if (_uiView == null)
                return;
            _zoomCorners = _uiView.GetZoomCorners();
        }

        private void Save(View3D view3D, UIDocument uidoc)
        {
            // The orientation is taken before the UIView lookup, so it is kept even when no open
            // UIView is found.
            _viewOrientation3D = view3D.GetOrientation();
            _uiView = GetCurrentUIViewFromDoc(uidoc);
            if (_uiView == null)
                return;
            _zoomCorners = _uiView.GetZoomCorners();
        }

        private ViewKind SetViewType(View currentView)
        {
            // Anything that is not a View3D, such as a plan or section, is handled as 2D.
            return currentView is View3D ? ViewKind.View3D : ViewKind.View2D;
        }

        private UIView GetCurrentUIViewFromDoc(UIDocument uidoc)
        {

            // Views are matched on their integer id. If the active view has no open UIView, null
            // is returned and the zoom corners are not saved.
            var uiView = uidoc.GetOpenUIViews().FirstOrDefault(d => d.ViewId.IntegerValue.Equals(uidoc.ActiveGraphicalView.Id.IntegerValue));
            return uiView;
        }

        /// <summary>
        /// Restore document zoom to current.
        /// </summary>
        public void Restore()
        {
            // Uses the kind stored by Save; the 3D path also reapplies the saved orientation
            // before zooming.
            switch (_viewType)
            {
                case ViewKind.View3D:
                    Restore3DView();
                    break;
                case ViewKind.View2D:
                    Restore2DView();
                    break;
            }
        }

        private void Restore2DView()
        {
            // When no UIView was found, the null-conditional call skips the zoom and does not
            // evaluate its arguments, so _zoomCorners is not indexed.
            _uiView?.ZoomAndCenterRectangle(_zoomCorners[0], _zoomCorners[1]);
        }

        private void Restore3DView()
        {
            // The orientation is set back on the same View3D object that Save captured.
            if (_currentView is View3D view3D)
                view3D.SetOrientation(_viewOrientation3D);

            _uiView?.ZoomAndCenterRectangle(_zoomCorners[0], _zoomCorners[1]);
        }
    }
}
