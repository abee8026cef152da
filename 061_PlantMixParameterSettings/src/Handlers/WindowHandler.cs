using System.Windows.Forms;
using Autodesk.Revit.UI;
using CurbRampCreator.PressKeyNS;

namespace PlantMixParameterSettings.Handlers
{
    /// <summary>
    /// The host's main window as the tool's owner window, and the Escape key posted to it to clear
    /// the host's selection.
    /// </summary>
    public static class WindowHandler
    {
        private static IWin32Window win32Window;

        public static void ResetWin32Window()
        {
            win32Window = null;
        }

        public static void CancelSelection(UIApplication uiapp)
        {
            if (win32Window == null)
                win32Window = new PlantMixParameterSettings.JtWindowHandle(uiapp.MainWindowHandle);
            // WM_KEYDOWN with the Escape key code, posted without waiting.
            PressKey.PostMessage(win32Window.Handle, 0x0100, 27, 0);
        }
    }
}
