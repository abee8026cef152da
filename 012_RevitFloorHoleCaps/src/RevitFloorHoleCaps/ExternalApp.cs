/*
 * Revit add-in entry point: startup hands control to the container's application facade and
 * reports success, while shutdown only reports success.
 */
using Autodesk.Revit.UI;
using RevitFloorHoleCaps.IoC;

namespace RevitFloorHoleCaps
{
    public class ExternalApp : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication a)
        {
            IoCContainer.ApplicationFacade.OnStartUp();
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication a)
        {
            return Result.Succeeded;
        }
    }
}
