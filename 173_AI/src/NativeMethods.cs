/*
 * Declares user32 entry points for sending or posting window messages, bringing a window to the
 * foreground and mapping virtual keys.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;
using System.Windows.Input;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Key = System.Windows.Input.Key;
using Autodesk.Revit.DB;
using System.Windows.Controls;
using System.Windows;

namespace AI.RevitFloorIsogypsumGenerator; // the generator's own native calls: 046's global NativeMethods is another class

internal static class NativeMethods
{
    /// <summary>
    /// SendMessage blocks until the target window handles the message, while PostMessage queues it
    /// and returns at once.
    /// </summary>
    [DllImport("USER32.DLL")]
    public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, uint wParam, uint lParam);

    [DllImport("user32.dll")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("USER32.DLL")]
    public static extern bool PostMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

    [DllImport("user32.dll")]
    private static extern uint MapVirtualKey(uint uCode, uint uMapType);
}
