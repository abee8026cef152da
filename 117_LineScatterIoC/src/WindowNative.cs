/*
 * Win32 and Revit window helpers: placing a WPF window over Revit, giving focus back to Revit's
 * main window, and posting an Escape key press to it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Autodesk.Revit.UI;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal static class WindowNative
{
    /// <summary>
    /// Standard Win32 codes for the key-down message and the Escape virtual key.
    /// </summary>
    private const uint WM_KEYDOWN = 0x0100;
    private const uint VK_ESCAPE = 0x1B;

    [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
    public static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    public static extern bool SetForegroundWindow(IntPtr _windowHandle);

    [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
    public static extern int GetWindowLong(IntPtr _windowHandle, int _index);

    [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
    public static extern int SetWindowLong(IntPtr _windowHandle, int _index, int _newLong);

    /// <summary>
    /// Makes Revit the window's owner, then moves the window to the point the provider gives. It
    /// returns early on an invalid application, a null window or no point, and swallows exceptions,
    /// so the window opens at its default place in those cases.
    /// </summary>
    public static void PositionWindow(UIApplication _application, Window _window)
    {
        try
        {
            if (_application?.IsValidObject != true || _window == null)
            {
                return;
            }
            NordeZa.InterfaceTools.WindowTools.WindowProvider?.SetRevitAsFather(_window, _application);
            System.Drawing.Point? _location = NordeZa.InterfaceTools.WindowTools.WindowProvider?.GetLocationPoint(_application);
            if (!_location.HasValue)
            {
                return;
            }
            // Top and Left are applied only when the startup location is Manual.
            _window.WindowStartupLocation = WindowStartupLocation.Manual;
            _window.Top = _location.Value.Y;
            _window.Left = _location.Value.X;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Calls SetForegroundWindow only when Revit's main window is not already in the foreground.
    /// </summary>
    public static void RestoreRevitFocus()
    {
        IntPtr _revitWindow = Autodesk.Windows.ComponentManager.ApplicationWindow;
        IntPtr _foregroundWindow = GetForegroundWindow();
        if (_foregroundWindow != _revitWindow)
        {
            SetForegroundWindow(_revitWindow);
        }
    }

    /// <summary>
    /// PostMessage queues the key press and returns without waiting, so Revit handles the Escape
    /// later. The busy flag is set before posting, so it is already set when the queued key is
    /// processed.
    /// </summary>
    public static void SendEscapeKey(bool _markBusy)
    {
        if (_markBusy)
        {
            WindowEventHandler.IsBusy = true;
        }
        NativeMethods.PostMessage(Autodesk.Windows.ComponentManager.ApplicationWindow, WM_KEYDOWN, VK_ESCAPE, 0u);
    }
}
