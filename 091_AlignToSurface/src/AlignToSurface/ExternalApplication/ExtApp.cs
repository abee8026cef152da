/*
 * Revit add-in entry point: startup hands the UI-controlled application to the container's
 * application facade, and shutdown only reports success.
 */
namespace AlignToSurface.ExternalApplication
{
    using Autodesk.Revit.UI;
    using IoC;

    public class ExtApp : IExternalApplication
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
