/*
 * Revit entry point: startup hands the UI application to the container's application facade and
 * reports success, and shutdown does nothing.
 */
using PasteCurb.IoC;
using Autodesk.Revit.UI;

namespace PasteCurb.ExternalApp
{
    public class App : IExternalApplication
    {
        public App()
        {

        }
        public Result OnStartup(UIControlledApplication application)
        {
            IoCContainer.ApplicationFacade.Start(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
