using Autodesk.Revit.UI;

namespace CopyPastemanagerNS
{
    /// <summary>
    /// The copy-paste manager's application, which the loader starts. It starts and shuts down and
    /// registers nothing: the copy listener that the curve tools get from it (CopyListenerProvider)
    /// comes with the parts that call it.
    /// </summary>
    public class ExternalApplication : IExternalApplication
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
