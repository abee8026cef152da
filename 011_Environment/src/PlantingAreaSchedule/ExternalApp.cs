using Autodesk.Revit.UI;

namespace PlantingAreaSchedule.ExternalAppNS
{
    /// <summary>
    /// The planting area schedule's application, which the loader starts: the application that the
    /// schedule's container holds (163's LicenseGuardedApplication) sets up its services, the host
    /// version checks, the texts and the settings storage.
    /// </summary>
    public class ExternalApp : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            ServiceLocator.GetService<IStartable>().RegisterStartupServices(application.ControlledApplication);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
