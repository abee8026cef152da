using Autodesk.Revit.UI;

namespace CurveDrawerNS.ExternalAppNS
{
    /// <summary>
    /// Entry point the host loads; shutdown needs no cleanup here and always reports success.
    /// </summary>
    public class ExternalApp : IExternalApplication
    {
        public ExternalApp()
        {
        }

        /// <summary>
        /// Decides once, at start, which curve intersection method the running version allows.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            ServiceLocator.Get<IVersionChecker>().Init(application);
            return Result.Succeeded;
        }
        

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
