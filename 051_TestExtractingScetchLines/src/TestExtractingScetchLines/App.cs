/*
 * Serves as the Revit external application entry point. On startup it loads localization and then
 * sets up the surface profile feature. On shutdown it unregisters three updaters by their ids.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace TestExtractingScetchLines
{
    public class App : IExternalApplication
    {
        private UIControlledApplication uiApp;
        public App()
        {
        }

        public Result OnStartup(UIControlledApplication uiControlledApplication)
        {
            this.uiApp = uiControlledApplication;

            // Runs before SurfaceProfileStartUp, so any translation requested afterwards comes
            // from the loaded catalog.
            Localization.Initialize();

            SurfaceProfile.SurfaceProfileStartUp(uiApp);

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication uiControlledApplication)
        {
            this.uiApp = uiControlledApplication;

            UnregisterUpdaters();

            return Result.Succeeded;
        }

        /// <summary>
        /// Builds new updater instances only to read their UpdaterId values, which identify the
        /// registrations to remove from the registry.
        /// </summary>
        private void UnregisterUpdaters()
        {
            TestExtractingScetchLines.Updaters.SectionUpdater sectionUpdater = new Updaters.SectionUpdater(uiApp);
            Autodesk.Revit.DB.UpdaterRegistry.UnregisterUpdater(sectionUpdater.GetUpdaterId());

            TestExtractingScetchLines.Updaters.TopoChangeUpdater topoUpdater = new Updaters.TopoChangeUpdater(uiApp);
            Autodesk.Revit.DB.UpdaterRegistry.UnregisterUpdater(topoUpdater.GetUpdaterId());

            TestExtractingScetchLines.Updaters.TopoDeleteUpdater topoDeleteUpdater = new Updaters.TopoDeleteUpdater(uiApp);
            Autodesk.Revit.DB.UpdaterRegistry.UnregisterUpdater(topoDeleteUpdater.GetUpdaterId());
        }
    }
}
