/*
 * Revit external application whose startup and shutdown hooks do no work and always report
 * success.
 */
using Autodesk.Revit.UI;

namespace CurbRampCreator
{
    public class App : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication a)
        {
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication a)
        {
            return Result.Succeeded;
        }
    }
}
