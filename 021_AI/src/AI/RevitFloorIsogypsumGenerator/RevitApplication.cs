/*
 * Revit add-in entry point that passes the startup application to the container's facade and
 * reports success, doing nothing on shutdown.
 */
using Autodesk.Revit.UI;
using AI.RevitFloorIsogypsumGenerator.IoC;

namespace AI.RevitFloorIsogypsumGenerator
{
    public class RevitApplication : IExternalApplication
    {
        public RevitApplication()
        {
        }
        public Result OnStartup(UIControlledApplication application)
        {
            // The first read here creates the container.
            IoCContainer.ApplicationFacade.Start(application);

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
