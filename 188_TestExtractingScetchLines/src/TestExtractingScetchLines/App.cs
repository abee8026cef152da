/*
 * Entry point of the Revit add-in. Startup loads localized text before handing the application to
 * SurfaceProfileStartup. Shutdown removes three document updaters (section, topography change and
 * topography delete) from UpdaterRegistry.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TestExtractingScetchLines.Common;
using TestExtractingScetchLines.Common.TopoElementNS;
using TestExtractingScetchLines.ExtensibleStorage;
using TestExtractingScetchLines.Updaters;

namespace TestExtractingScetchLines
{
    public class App : IExternalApplication
    {
        UIControlledApplication _uiControlledApplication;

        public Result OnStartup(UIControlledApplication uiControlledApplication)
        {
            // Kept in a field so that Unregister can build the updaters it needs, which take the
            // application in their constructors.
            _uiControlledApplication = uiControlledApplication;
            LocalizedText.Initialize();
            SurfaceProfileStartup.SurfaceProfileStartUp(_uiControlledApplication);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication uiControlledApplication)
        {
            _uiControlledApplication = uiControlledApplication;
            Unregister();
            return Result.Succeeded;
        }
        private void Unregister()
        {
            // Each updater is created only to read its id, and that id is then unregistered; the
            // order is section, then topography change, then topography delete.
            SectionUpdater sectionUpdater = new SectionUpdater(_uiControlledApplication);
            UpdaterRegistry.UnregisterUpdater(sectionUpdater.GetUpdaterId());
            TopoChangeUpdater topoChangeUpdater = new TopoChangeUpdater(_uiControlledApplication);
            UpdaterRegistry.UnregisterUpdater(topoChangeUpdater.GetUpdaterId());
            TopoDeleteUpdater topoDeleteUpdater = new TopoDeleteUpdater(_uiControlledApplication);
            UpdaterRegistry.UnregisterUpdater(topoDeleteUpdater.GetUpdaterId());
        }

    }
}
