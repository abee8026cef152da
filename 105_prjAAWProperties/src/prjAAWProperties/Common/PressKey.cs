/*
 * Posts a key-down message (WM_KEYDOWN 0x0100, virtual key 27, Escape) to Revit's main window, as
 * if the user had pressed Escape.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Windows;

namespace prjAAWProperties.Common;

public static class PressKey
{
    [DllImport("user32.dll")]
    private static extern bool PostMessage(IntPtr hWnd, uint Msg, int vKey, int lParam);

    [STAThread]
    public static void CancelSelection()
    {
        PostMessage(ComponentManager.ApplicationWindow, 0x0100, 27, 0);
    }
}
