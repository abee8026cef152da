/*
 * Win32 and WPF helpers for windows hosted in Revit. One sends an Escape key-down to the Revit
 * main window, the other ties a WPF window to Revit and restores its saved position.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using static NordeZa.InterfaceTools.WindowTools;
using ImportList.UI.Utils;

internal static class WindowPlacement
{
    [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
    public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
    public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    /// <summary>
    /// Закрытие любого екземпляра окна по средствам имитации нажатия клавиши
    /// </summary>
    public static void PressEscape()
    {
        const int wmKeyDown = 0x100;
        const int vkEscape = 0x1B;

        // 0x100 is WM_KEYDOWN and 0x1B is VK_ESCAPE in Win32, posted without waiting to the Revit
        // main window handle.
        PressKey.PostMessage(Autodesk.Windows.ComponentManager.ApplicationWindow, wmKeyDown, vkEscape, 0);
    }

    /// <summary>
    /// Shared by all callers, and both must hold values before PlaceWindow restores a position.
    /// </summary>
    public static int? SavedLeft, SavedTop;
    public static void PlaceWindow(Autodesk.Revit.UI.UIApplication app, Window windowAppForm, bool savePosition)
    {
        WindowProvider.SetRevitAsFather(windowAppForm, app);
        // Manual startup makes WPF honor Left and Top. Without a saved pair, the window keeps
        // whatever Left and Top it already has.
        windowAppForm.WindowStartupLocation = WindowStartupLocation.Manual;
        if (savePosition && SavedLeft.HasValue && SavedTop.HasValue)
        {
            windowAppForm.Left = SavedLeft.Value;
            windowAppForm.Top = SavedTop.Value;
        }
    }
}
