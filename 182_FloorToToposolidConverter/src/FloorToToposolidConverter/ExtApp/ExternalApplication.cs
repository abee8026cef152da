/*
 * Revit add-in entry point: at startup it hands the UI application to the facade resolved from
 * IoCContainer, and shutdown does nothing but report success.
 */
using Autodesk.Revit.UI;
using FloorToToposolidConverter.IoC;

namespace FloorToToposolidConverter.ExtApp
{
    public class ExternalApplication : IExternalApplication
    {
        public ExternalApplication()
        {
        }

        public Result OnStartup(UIControlledApplication application)
        {
            IoCContainer.ApplicationFacade.OnStartUp(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
