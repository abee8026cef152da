using Autodesk.Revit.UI;

namespace InterceptionOfKeystrokes
{
    /// <summary>
    /// The keystroke interception (KeyInterception of 065_KeyInterception) as an application:
    /// starting it loads the interception, shutting it down switches it off.
    /// </summary>
    public class InterceptionApplication : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            KeyInterception.KeyInterception.GetInstance().Init();
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            KeyInterception.KeyInterception.GetInstance().Disable();
            return Result.Succeeded;
        }
    }
}
