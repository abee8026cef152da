/*
 * Remembers the view that was active before the most recent view switch so that the tool can
 * return to it. Init stores the active UIDocument and subscribes to ViewActivated; each activation
 * overwrites _previousView. Disable unsubscribes.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Point = Autodesk.Revit.DB.Point;
using View = Autodesk.Revit.DB.View;

#pragma warning disable CS1591
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS
{
    public class ViewChangeManager : IViewChangeManager
    {
        private UIDocument _uiDocument;
        private View _previousView;

        public ViewChangeManager()
        {
        }

        public void Init(UIApplication uiApplication)
        {
            _uiDocument = uiApplication.ActiveUIDocument;
            _previousView = null;
            uiApplication.ViewActivated += OnViewActivated;
        }

        private void OnViewActivated(object sender, ViewActivatedEventArgs e)
        {
            _previousView = e.PreviousActiveView;
        }

        public void Disable(UIApplication uiApplication)
        {
            uiApplication.ViewActivated -= OnViewActivated;
        }

        /// <summary>
        /// Returns false when no view change has been seen since Init. Otherwise it switches the
        /// stored document back to that view.
        /// </summary>
        public bool SetPreviousView()
        {
            if (_previousView == null) return false;
            _uiDocument.ActiveView = _previousView;
            return true;
        }
    }
}
