/*
 * Remembers the view that was active before the latest view switch, and can switch back to it.
 * Init captures the active UI document and subscribes to ViewActivated. Each activation then
 * records the previous view, and Disable unsubscribes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS
{
    public class ViewChangeManager : IViewChangeManager
    {
        private UIDocument _uidoc;
        private View _lastView;
        public void Init(UIApplication uiApplication)
        {
            if (uiApplication == null)
            {
                return;
            }
            _uidoc = uiApplication.ActiveUIDocument;
            // Cleared so SetPreviousView reports false until a switch has happened after Init.
            _lastView = null;
            uiApplication.ViewActivated += SetPreviousView;
        }

        private void SetPreviousView(object sender, ViewActivatedEventArgs e)
        {
            _lastView = e.PreviousActiveView;
        }

        public void Disable(UIApplication uiApplication)
        {
            if (uiApplication == null)
            {
                return;
            }
            uiApplication.ViewActivated -= SetPreviousView;
        }

        public bool SetPreviousView()
        {
            if (_lastView == null)
            {
                return false;
            }
            // Activates the view through the UIDocument captured at Init, not through whichever
            // document is active now.
            _uidoc.ActiveView = _lastView;
            return true;
        }
    }
}
