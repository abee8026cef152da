/*
 * Captures the active view's camera and zoom so they can be brought back later. Save records the
 * active graphical view and treats it as 3D or plan. For a 3D view it stores the orientation, and
 * for both kinds the open UI view's zoom corners. Restore replays these by the same kind. Both
 * calls swallow every exception, so a failure keeps whatever was saved or restored before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace AlignmentCreator.ViewsProcessing
{
    public class ViewNavigator
    {
        private UIView uiView;
        private IList<XYZ> zoomCorners;
        private ViewOrientation3D savedOrientation;
        /// <summary>
        /// Defaults to View3D before Save runs; Restore then finds savedView null and returns
        /// without doing anything.
        /// </summary>
        private ViewKind viewType;
        private View savedView;

        public ViewNavigator() { }

        public void Save(UIDocument uidoc)
        {
            try
            {
                savedView = uidoc.ActiveGraphicalView;
                // Any view that is not a View3D is handled as a plan, which saves only the zoom.
                viewType = GetViewType(savedView);
                switch (viewType)
                {
                    case ViewKind.View3D:
                        Save(savedView as View3D, uidoc);
                        break;
                    case ViewKind.ViewPlan:
                        SavePlan(uidoc);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        private void SavePlan(UIDocument uidoc)
        {
            uiView = GetViewByUidocument(uidoc);
            if (uiView == null)
                return;

            // Two corners of the visible rectangle; the restore methods zoom back to entries 0 and
            // 1.
            zoomCorners = uiView.GetZoomCorners();
        }

        private void Save(View3D view, UIDocument uidoc)
        {
            savedOrientation = view.GetOrientation();
            uiView = GetViewByUidocument(uidoc);
            if (uiView == null)
                return;

            zoomCorners = uiView.GetZoomCorners();
        }

        private ViewKind GetViewType(View view)
        {
            if (view is View3D)
                return ViewKind.View3D;
            return ViewKind.ViewPlan;
        }

        private UIView GetViewByUidocument(UIDocument uidoc)
        {
            // The open UI view showing the active graphical view, or null when none matches, in
            // which case the zoom steps are skipped.
            return uidoc.GetOpenUIViews().FirstOrDefault(uiv => uiv.ViewId.Equals(uidoc.ActiveGraphicalView.Id));
        }

        public void Restore()
        {
            try
            {
                switch (viewType)
                {
                    case ViewKind.View3D:
                        Restore3DView();
                        break;
                    case ViewKind.ViewPlan:
                        RestorePlan();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        private void RestorePlan()
        {
            if (uiView == null)
                return;

            uiView.ZoomAndCenterRectangle(zoomCorners[0], zoomCorners[1]);
        }

        private void Restore3DView()
        {
            var view3D = savedView as View3D;

            // A null or locked view returns here, so neither the camera nor the zoom is restored.
            if (view3D?.IsLocked ?? true)
                return;

            if (view3D != null)
                if (!view3D.IsLocked)
                    try
                    {
                        // The orientation is set before the zoom rectangle is applied below.
                        view3D.SetOrientation(savedOrientation);
                    }
                    catch (Exception)
                    {
                    }


            if (uiView == null)
                return;

            uiView.ZoomAndCenterRectangle(zoomCorners[0], zoomCorners[1]);
        }

        private enum ViewKind
        {
            View3D,
            ViewPlan
        }
    }
}
