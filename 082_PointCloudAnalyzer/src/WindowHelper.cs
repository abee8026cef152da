using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using PointCloudAnalyzer.PointCloudToTopography.Handlers;
using PointCloudAnalyzer.UI.Tools;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The tool's windows over the host's window, and the Escape key sent to the host.
/// </summary>
internal static class WindowHelper
{
    /// <summary>
    /// The window belongs to the host's main window and opens centred over it.
    /// </summary>
    public static void PositionWindowOverRevit(UIApplication uiApplication, Window window)
    {
        new WindowInteropHelper(window).Owner = uiApplication.MainWindowHandle;
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }

    /// <summary>
    /// Sends Escape to the host's main window, which ends a pick under way. The flag tells the waiting
    /// loops that the program sent it (it is set before the key goes, so a loop never misses it); it is
    /// set even where no key can be posted.
    /// </summary>
    public static void PressEscape(bool programmatic)
    {
        UIControlHandler.EscSentProgrammatically = programmatic;
        try
        {
            var handle = Process.GetCurrentProcess().MainWindowHandle;
            PressKey.PostMessage(handle, (uint)PressKey.KEYBOARD_MSG.WM_KEYDOWN, 0x1B, 0);
            PressKey.PostMessage(handle, (uint)PressKey.KEYBOARD_MSG.WM_KEYUP, 0x1B, 0);
        }
        catch
        {
        }
    }
}
