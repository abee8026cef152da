using Autodesk.Revit.UI;

namespace prjUE
{
    /// <summary>
    /// The application of prjUE (180_prjUE), which the loader starts. Nothing in that part shows more
    /// than an application that starts and shuts down: it registers nothing.
    /// </summary>
    public class clApplication : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
