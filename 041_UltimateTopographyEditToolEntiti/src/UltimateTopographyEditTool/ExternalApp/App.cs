/*
 * Revit entry point that passes both startup and shutdown to the application facade from the IoC
 * container and always reports success to Revit.
 */
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.ExternalApp;
public class App : IExternalApplication
{
    public Result OnStartup(UIControlledApplication application)
    {
        IoCContainer.ApplicationFacade.ExternalAppActions(application);
        return Result.Succeeded;
    }

    public Result OnShutdown(UIControlledApplication application)
    {
        IoCContainer.ApplicationFacade.OnShutDownAppActions(application);
        return Result.Succeeded;
    }
}
