/*
 * Revit entry point that forwards startup and shutdown to the facade resolved from the container
 * and always reports success.
 */
using Autodesk.Revit.UI;
using InsertCivilData.IoC;

namespace InsertCivilData.ExternalAppNS;

public class ExternalApp : IExternalApplication
{
    public ExternalApp()
    {
    }

    public Result OnStartup(UIControlledApplication application)
    {
        // The first access here builds the container and all of its registrations.
        IoCContainer.ApplicationFacade.OnStartUp(application);
        return Result.Succeeded;
    }

    public Result OnShutdown(UIControlledApplication application)
    {
        IoCContainer.ApplicationFacade.OnShutDown(application);
        return Result.Succeeded;
    }
}
