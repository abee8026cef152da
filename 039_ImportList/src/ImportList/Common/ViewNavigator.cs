/*
 * Remembers and restores what the user was looking at. Save records the active graphical view, its
 * zoom rectangle and, for 3D views, its orientation; Restore applies them back later. Save must
 * run before Restore, since Restore reads only what Save stored.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace ImportList.Common
{
    public class ViewNavigator
    {
        private UIView uiView;
        private IList<XYZ> zoomCorners;
        private ViewOrientation3D viewOrientation3D;
        ViewKind viewType;
        private View acitveView;

        public ViewNavigator() {}

        public void Save(UIDocument uidoc)
        {
            
            acitveView = uidoc.ActiveGraphicalView;
            viewType = ToViewType(acitveView);
            // Only 3D views get their orientation saved. Every other view kind, sections and
            // sheets included, goes through the plan path and keeps only the zoom.
            switch (viewType)
            {
                case ViewKind.View3D:
         
                        Save(acitveView as View3D, uidoc);
             
                    break;
                case ViewKind.ViewPlan:
                    
                        SavePlan(uidoc);
                 
                    break;
            }
        }
        private void SavePlan(UIDocument uidoc)
        {
            uiView = GetActiveUiView(uidoc);
            if (uiView == null) return;
            zoomCorners = uiView.GetZoomCorners();
        }
        private void Save(View3D view3D, UIDocument uidoc)
        {
            viewOrientation3D = view3D.GetOrientation();
            uiView = GetActiveUiView(uidoc);
            if (uiView == null) return;
            zoomCorners = uiView.GetZoomCorners();
        }
        private ViewKind ToViewType(View activeview)
        {
            if (activeview is View3D)
                return ViewKind.View3D;
            else
                return ViewKind.ViewPlan;
        }
        private UIView GetActiveUiView(UIDocument uidoc)
        {
            // Finds the open UIView that shows the active view, matched by id. If none matches it
            // returns null, and then no zoom is saved.
            var uiview = uidoc.GetOpenUIViews()
                .FirstOrDefault(x => x.ViewId.Equals(uidoc.ActiveGraphicalView.Id));
            return uiview;
        }
        public void Restore()
        {

            
            // Without a prior Save, viewType keeps its default of View3D and the view fields are
            // null, so nothing is changed.
            switch (viewType)
            {
                case ViewKind.View3D:
                  
                        Restore3d();
               
                    break;
                case ViewKind.ViewPlan:

                        RestorePlan();
                    
                    break;
            }
        }
        private void RestorePlan()
        {
            if (uiView == null) return;
            // Zooms back to the rectangle given by the two corners that GetZoomCorners returned.
            uiView.ZoomAndCenterRectangle(zoomCorners[0], zoomCorners[1]);
        }
        private void Restore3d()
        {
            var activeView = acitveView as View3D;
            if (activeView != null)
            {
                
                    // The orientation is restored even when no UIView was found, since only the
                    // zoom step needs one.
                    activeView.SetOrientation(viewOrientation3D);
                
            }
            if (uiView == null) return;
            uiView.ZoomAndCenterRectangle(zoomCorners[0], zoomCorners[1]);
        }

        private enum ViewKind
        {
            View3D,
            ViewPlan
        }
    }
}
