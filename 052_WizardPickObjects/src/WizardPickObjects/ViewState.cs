using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace WizardPickObjects
{
    sealed partial class ViewState
    {
        private Autodesk.Revit.UI.UIView uiView = null;

        private IList<XYZ> corners = null;

        private ViewOrientation3D orientation = null;

        private ViewSnapshot snapshot = null;

        private View view = null;

        /// <summary>
        /// Keeps the view with its zoom and, for a 3D view, its orientation.
        /// </summary>
        public void SetActiveView(UIDocument uiDocument, View activeView)
        {
            view = activeView;
            uiView = uiDocument.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(activeView.Id));
            corners = uiView?.GetZoomCorners();
            orientation = (activeView as View3D)?.GetOrientation();
        }

        /// <summary>
        /// Makes the kept view active again, with its zoom and orientation.
        /// </summary>
        public void SetActiveView()
        {
            if (view?.IsValidObject != true)
                return;
            new UIDocument(view.Document).ActiveView = view;
            if (orientation != null && view is View3D view3D)
                view3D.SetOrientation(orientation);
            if (corners?.Count > 1)
                uiView?.ZoomAndCenterRectangle(corners[0], corners[1]);
        }
    }
}
