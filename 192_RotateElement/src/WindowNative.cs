/*
 * Win32 helpers for the rotate window: place it over Revit, read modifier-key state, and return
 * focus to Revit. ToggleWindow brings Revit's main window forward and releases any held Shift or
 * Ctrl with synthetic key-up events. It then closes the active picker if there is one, or
 * otherwise posts an Escape key-down to Revit.
 */
using System;
using System.Windows;
using Autodesk.Revit.UI;

internal static class WindowNative
{
    [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
    public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    //------------------------------------------------
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    static extern short GetAsyncKeyState(int nVirtKey);

    [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
    public static extern void keybd_event(int bVk, byte bScan, uint dwFlags, int dwExtraInfo);

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    public static extern IntPtr GetForegroundWindow();

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    public static extern bool PostMessage(IntPtr hWnd, uint Msg, uint wParam, uint lParam);

    public static int? SavedLeft = null;
    public static int? SavedTop = null;
    /// <summary>
    /// Flag values for keybd_event; 0x0002 marks a key release.
    /// </summary>
    public static uint KeyDownFlag = 0x0000;
    public static uint KeyUpFlag = 0x0002;
    public static int ShiftKeyCode = 0x10;
    public static int CtrlKeyCode = 0x11;

    public static void PositionWindowNearRevit(UIApplication uiApp, Window window, bool restorePosition)
    {
        NordeZa.InterfaceTools.WindowTools.WindowProvider.SetRevitAsFather(window, uiApp);
        var location = NordeZa.InterfaceTools.WindowTools.WindowProvider.GetLocationPoint(uiApp);
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        // Saved coordinates are used only when restoring is requested and both values are set;
        // otherwise the location point from the helper is used.
        var useSaved = restorePosition && SavedLeft.HasValue && SavedTop.HasValue;
        if (useSaved)
        {
            window.Left = SavedLeft.Value;
            window.Top = SavedTop.Value;
        }
        else
        {
            window.Left = location.X;
            window.Top = location.Y;
        }
    }

    public static void ToggleWindow()
    {
        SetForegroundWindow(Autodesk.Windows.ComponentManager.ApplicationWindow);
        var shiftDown = IsShiftDown();
        // Releasing the modifiers keeps a physically held Shift or Ctrl from combining with the
        // picker close or the posted Escape.
        if (shiftDown)
            keybd_event(ShiftKeyCode, 0, KeyUpFlag, 0);

        var ctrlDown = IsCtrlDown();
        if (ctrlDown)
            keybd_event(CtrlKeyCode, 0, KeyUpFlag, 0);

        var hasPicker = RotateElementHandler.ActivePicker != null;
        if (hasPicker)
            RotateElementHandler.ActivePicker?.Close();
        else
            PostMessage(Autodesk.Windows.ComponentManager.ApplicationWindow, 0x0100, 0x1B, 0);

    }


    public static bool IsShiftDown()
    {
        // The high bit 0x8000 of the result is set while the key is down at the moment of the
        // call.
        return (GetAsyncKeyState(ShiftKeyCode) & 0x8000) != 0;
    }

    public static bool IsCtrlDown()
    {
        return (GetAsyncKeyState(CtrlKeyCode) & 0x8000) != 0;
    }
}
