/*
 * Revit add-in entry point that hands startup and shutdown to the application facade in the IoC
 * container and reports Succeeded whenever that call returns.
 */
using InsertCivilData.IoC;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace InsertCivilData.ExternalAppNS
{
    internal class ExternalApp : IExternalApplication
    {
        public ExternalApp()
        {

        }
        public Result OnStartup(UIControlledApplication application)
        {
            IoCContainer.ApplicationFacade.OnStartUp(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            IoCContainer.ApplicationFacade.OnShutDown(application);
            return Result.Succeeded;
        }
    }
}
