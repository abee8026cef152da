/*
 * Revit add-in entry point: on startup it resolves the application facade from the IoC container
 * and starts it with the UI application; shutdown does nothing.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PasteCurb.IoC;
using PasteCurb.Services;

namespace PasteCurb.ExternalApp
{
    public class App : IExternalApplication
    {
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
