using Autodesk.Revit.UI;
using CopyPastemanagerNS.ProviderNS;

namespace CopyPastemanagerNS
{
    /// <summary>
    /// The copy-paste manager's application, which the loader starts: it starts the copy listener
    /// (hooked to the host's Copy to Clipboard command) that the curve tools paste from.
    /// </summary>
    public class ExternalApplication : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            CopyListenerProvider.GetListener().Register(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
