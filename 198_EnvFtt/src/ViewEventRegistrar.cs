/*
 * Subscribes to Revit UI events so that when a dockable pane gains focus or changes visibility, or
 * a view is activated, the active UI document is stored on ClFloorToTopo and ViewAtiv runs.
 * Selection changes go directly to a ClFloorToTopo handler.
 */
using Autodesk.Revit.UI;
using prjEnvironmentConnector;
using Microsoft.VisualBasic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace EnvFtt
{
  public class ViewEventRegistrar
  {
   /// <summary>
   /// Each call adds another subscription, so calling Init twice makes every handler run twice per
   /// event.
   /// </summary>
   public static void Init(UIApplication application)
    {
      application.DockableFrameFocusChanged += DockableFrameFocusChanged;
      application.DockableFrameVisibilityChanged += DockableFrameVisibilityChanged;
      application.ViewActivated += ViewActivated;
      application.SelectionChanged += ClFloorToTopo.Application_SelectionChanged;
    }

    private static void DockableFrameFocusChanged(object sender, DockableFrameFocusChangedEventArgs e)
    {
      UIApplication app = sender as UIApplication;
      // The active document is assigned before ViewAtiv is called.
      ClFloorToTopo.cUIDocument = app.ActiveUIDocument;
      ClFloorToTopo.ViewAtiv();
    }

    private static void DockableFrameVisibilityChanged(object sender, DockableFrameVisibilityChangedEventArgs e)
    {
      UIApplication app = sender as UIApplication;
      ClFloorToTopo.cUIDocument = app.ActiveUIDocument;
      ClFloorToTopo.ViewAtiv();
    }

    private static void ViewActivated(object sender, ViewActivatedEventArgs e)
    {
      UIApplication app = sender as UIApplication;
      ClFloorToTopo.cUIDocument = app.ActiveUIDocument;
      ClFloorToTopo.ViewAtiv();
    }

  }
}
