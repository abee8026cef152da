using Autodesk.Revit.UI;
using RevitSectionPropertyLines.IoC;

namespace RevitSectionPropertyLines
{
    /// <summary>
    /// The section property lines tool's application, which the loader starts when its setting is on:
    /// it starts the tool's facade (ApplicationFacade2 of 122_RevitSectionPropertyLines), which checks
    /// the version, loads the texts and registers the updaters, and shuts it down again.
    /// </summary>
    public class RevitApplication : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            IoCContainer.ApplicationFacade.Start(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            IoCContainer.ApplicationFacade.OnShutDown();
            return Result.Succeeded;
        }
    }
}
