/*
 * Revit entry point that passes application startup and shutdown to the container's application
 * facade and reports success to Revit in both cases.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.DockablePaneAccessorNS;
using InsertCivilData.IoC;

namespace InsertCivilData.ExternalAppNS
{
    public class ExternalApp : IExternalApplication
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
