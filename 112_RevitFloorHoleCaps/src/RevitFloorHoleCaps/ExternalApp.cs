/*
 * Revit add-in entry point: on startup it resolves the application facade, which builds the
 * container on first use, and runs the facade's startup. Shutdown does nothing.
 */
using Autodesk.Revit.UI;
using RevitFloorHoleCaps.IoC;

namespace RevitFloorHoleCaps
{
    public class ExternalApp : IExternalApplication
    {
        public ExternalApp()
        { }

        public Result OnStartup(UIControlledApplication application)
        {
            IoCContainer.ApplicationFacade.OnStartUp();
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
