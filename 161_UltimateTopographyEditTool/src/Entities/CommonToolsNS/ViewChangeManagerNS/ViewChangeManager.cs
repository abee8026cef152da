/*
 * Remembers the view that was active before the latest view switch and can switch back to it. Init
 * captures the active UI document and subscribes to ViewActivated, and Disable unsubscribes.
 * SetPreviousView returns false until a view activation has been seen since Init.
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
         if (uiApplication is null)
            return;

         _uidoc = uiApplication.ActiveUIDocument;
         // Cleared so that an earlier session's view is never reactivated after a new Init.
         _lastView = null;
         uiApplication.ViewActivated += SetPreviousView;
      }

      private void SetPreviousView(object sender, ViewActivatedEventArgs e)
      {
         _lastView = e.PreviousActiveView;
      }

      public void Disable(UIApplication uiApplication)
      {
         if (uiApplication is null)
            return;

         uiApplication.ViewActivated -= SetPreviousView;
      }

      public bool SetPreviousView()
      {
         if (_lastView is null)
            return false;

         // The view is activated in the UI document captured by Init, not in whichever document is
         // active now.
         _uidoc.ActiveView = _lastView;
         return true;
      }
   }
}
