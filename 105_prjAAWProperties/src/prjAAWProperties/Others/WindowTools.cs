using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.UI;

namespace prjAAWProperties.Others
{
    public static class WindowTools
    {
        /// <summary>
        /// The window belongs to the host's main window and opens centred on it.
        /// </summary>
        public static void SetStartupLocation(UIApplication uiApp, Window window)
        {
            new WindowInteropHelper(window).Owner = uiApp.MainWindowHandle;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
    }
}
