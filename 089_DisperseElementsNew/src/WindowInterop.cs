/*
 * Positions plugin windows relative to Revit and sends input to Revit's main window through user32
 * calls. PlaceWindowAtRevitLocation makes Revit the WPF window's owner and moves the window to the
 * point WindowProvider reports, doing nothing silently on any failure. RestoreRevitForeground and
 * SendEscapeKey both act on ComponentManager.ApplicationWindow.
 */
using NordeZa.InterfaceTools;
using Autodesk.Revit.UI;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Window = System.Windows.Window;

internal static class WindowInterop
{
    [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
    public static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
    public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
    public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    public static void PlaceWindowAtRevitLocation(UIApplication uiApp, Window window)
    {
        try
        {
            var isValid = uiApp?.IsValidObject;
            if (!isValid.GetValueOrDefault() || window == null) return;
            WindowTools.WindowProvider?.SetRevitAsFather(window, uiApp);
            var windowParent = WindowTools.WindowProvider?.GetLocationPoint(uiApp);
            // With no location point the owner is still set, but the window keeps its own startup
            // position.
            if (!windowParent.HasValue) return;
            var windowParentLocationPoint1 = windowParent.Value;
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Top = windowParentLocationPoint1.Y;
            window.Left = windowParentLocationPoint1.X;
        }
        catch (Exception)
        {
            // ignored
        }
    }

    public static void RestoreRevitForeground()
    {
        var intPtr = Autodesk.Windows.ComponentManager.ApplicationWindow;
        var foregroundWindow = GetForegroundWindow();
        // SetForegroundWindow is called only when another window is in front.
        var t = foregroundWindow != intPtr;
        if (t)
        {
            SetForegroundWindow(intPtr);
        }
    }
    public static void SendEscapeKey(bool markBusy)
    {
        if (markBusy) ScatterEventHandler.IsBusy = true;
        // 27 is the Win32 virtual-key code for Escape and 256 is WM_KEYDOWN; PostMessage queues
        // the key press and returns without waiting for Revit to handle it.
        uint escapeKey = 27;
        uint keyDownMessage = 256;
        var parentPtr = Autodesk.Windows.ComponentManager.ApplicationWindow;
        NativeMethods.PostMessage(parentPtr, keyDownMessage, escapeKey, 0u);
    }
}
