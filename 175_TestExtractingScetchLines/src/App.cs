/*
 * Revit external application that sets up the add-in on startup and tears it down on shutdown. At
 * startup it lets SP register three updaters with their triggers, then initializes the language
 * manager. At shutdown it unregisters the same three updaters by id, using the `_app` field that
 * both entry points assign.
 */
using Autodesk.Revit.UI;

using TestExtractingScetchLines.Common.MultilangManagerNS;
using TestExtractingScetchLines.Updaters;

namespace TestExtractingScetchLines {
  public class App : IExternalApplication {
    private UIControlledApplication? _app;

    public Result OnStartup(UIControlledApplication uiControlledApplication) {
      _app = uiControlledApplication;
      SP.SurfaceProfileStartUp(_app);
      MultiLangManager.Init();
      return Result.Succeeded;
    }

    public Result OnShutdown(UIControlledApplication uiControlledApplication) {
      // `UnregisterUpdaters` reads `_app`, so `_app` must be assigned before that call.
      _app = uiControlledApplication;
      UnregisterUpdaters();
      return Result.Succeeded;
    }


    /// <summary>
    /// New updater instances are built only to get their ids; each id must match the one registered
    /// in SP at startup for that updater to be removed.
    /// </summary>
    private void UnregisterUpdaters() {
      var sectionUpdater = new SectionUpdater(_app);
      Autodesk.Revit.DB.UpdaterRegistry.UnregisterUpdater(sectionUpdater.GetUpdaterId());

      var topoChngUpdater = new TopoChangeUpdater(_app);
      Autodesk.Revit.DB.UpdaterRegistry.UnregisterUpdater(topoChngUpdater.GetUpdaterId());

      var TopoDelUpdater = new TopoDeleteUpdater(_app);
      Autodesk.Revit.DB.UpdaterRegistry.UnregisterUpdater(TopoDelUpdater.GetUpdaterId());
    }
  }
}
