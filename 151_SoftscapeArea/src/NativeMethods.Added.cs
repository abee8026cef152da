namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Autodesk.Revit.UI;
using PlantingFamilyManager;

/// <summary>
/// The window helpers the tool calls; 106's WindowPlacement is the same helper of the planting
/// manager (the host's main window as owner, the window placed beside the ribbon, focus and Escape
/// to the main window), and these hand on to it.
/// </summary>
internal static partial class NativeMethods
{
    [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
    public static extern bool ReleaseCapture();

    /// <summary>
    /// Takes the host's main window at the tool's start (RevitEventBridge.Initialize).
    /// </summary>
    internal static void ami()
    {
        revit_window = new PlantingFamilyManager.PressKeyNS.JtWindowHandle(Autodesk.Windows.ComponentManager.ApplicationWindow);
    }

    /// <summary>
    /// Brings the host's main window, taken at the start, to the front.
    /// </summary>
    public static bool SetForegroundWindow()
    {
        return SetForegroundWindow(revit_window.Handle);
    }

    internal static void FocusMainWindow()
    {
        WindowPlacement.FocusApplication();
    }

    /// <summary>
    /// Escape to the main window: it ends the host's running pick, so the handler reads the new phase.
    /// </summary>
    internal static void PostCancel()
    {
        WindowPlacement.PostEscape();
    }

    internal static void PrepareWindow(Window window)
    {
        WindowPlacement.SetOwner(window);
    }

    internal static void SetOwner(Window window, UIApplication uiApplication)
    {
        WindowPlacement.PositionWindow(window, uiApplication);
    }
}
