using AI.RevitFloorIsogypsumGenerator.IoC;
using Autodesk.Revit.UI;

namespace AI.RevitFloorIsogypsumGenerator
{
    public class RevitApplication : IExternalApplication
    {
        public RevitApplication()
        {
        }

        public Result OnStartup(UIControlledApplication application)
        {
            // The licence is validated before the facade starts (048's version of this class), so no
            // service is resolved and nothing is attached to the Revit UI until that check returns.
            LorriRenLicenser.Validate();
            AppPaths.ResolveLanguageFilePath();
            // The language file path is resolved before the facade starts, so texts loaded during
            // startup see it. This is also the first access that builds the container.
            IoCContainer.ApplicationFacade.Start(application);

            return Result.Succeeded;
        }

        /// <summary>
        /// Returns success without any cleanup of its own.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
