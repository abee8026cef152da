using Autodesk.Revit.UI;

namespace prjUE
{
    /// <summary>
    /// The application of prjUE (180_prjUE), which the loader starts: it sets the paths of the wall
    /// layout's language file, which both of its commands read, and registers the warning that the
    /// layout posts when some ground lines were not found.
    /// </summary>
    public class clApplication : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            ApplicationSettings.InitializeMultilangFilePath();
            clCutByFrontlineMessage.Initialise();
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
