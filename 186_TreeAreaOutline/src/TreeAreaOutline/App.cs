/*
 * Revit add-in startup and shutdown hooks that clear the do-not-show-again settings and set up key
 * interception in a disabled state; both hooks always report success.
 */
using TreeAreaOutline.Settings;
using Autodesk.Revit.UI;
using TreeAreaOutline.Handlers.WindowsHandlers;

namespace TreeAreaOutline
{
  public class App : IExternalApplication
  {
    public App() { }
    public Result OnStartup(UIControlledApplication _)
    {
      GlobalSettings.ResetDoNotShowAgain();
      // Created once at startup and disabled at once, so nothing is intercepted until other code
      // enables it.
      GlobalSettings.KeyInterceptionByAutoHotkey = new KeyInterceptionByAutoHotkey();
      GlobalSettings.KeyInterceptionByAutoHotkey.Disable();
      Result result = Result.Succeeded;
      return result;
    }   

    public Result OnShutdown(UIControlledApplication _)
    {
      GlobalSettings.ResetDoNotShowAgain();
      Result result = Result.Succeeded;
      return result;
    }
  }
}
