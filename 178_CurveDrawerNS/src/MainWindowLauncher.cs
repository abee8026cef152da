/*
 * Each call builds a new main window, puts the two given controls into its two content hosts,
 * makes Revit's main window its owner, then shows it without blocking.
 */
using Autodesk.Revit.UI;
using System.Windows;
using System.Windows.Controls;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.View;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names


internal sealed class MainWindowLauncher : IPanelSwitcher
{
    public void SwitchPanel(UIApplication uiApplication, UserControl userControl, UserControl userControl1)
    {
        var mainWindow = new MainWindowView();

        mainWindow.firstUserControl.Content = userControl;
        mainWindow.secondUserControl.Content = userControl1;

        FullFillWindow(mainWindow, uiApplication);
        mainWindow.Show();
    }

    private void FullFillWindow(MainWindowView mainWindow, UIApplication uiApplication)
    {
        var windowHandle = new System.Windows.Interop.WindowInteropHelper(mainWindow);
        // The WPF window has no WPF owner, so the Win32 owner handle is set instead. This keeps it
        // above Revit and ties it to Revit's window.
        windowHandle.Owner = uiApplication.MainWindowHandle;
    }
}
