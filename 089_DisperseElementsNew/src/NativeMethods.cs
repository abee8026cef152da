/*
 * P/Invoke declarations for three user32 window functions.
 */
using System;
using System.Runtime.InteropServices;

internal static class NativeMethods
{
    /// <summary>
    /// Queues the message and returns without waiting for handling.
    /// </summary>
    [DllImport("USER32.DLL", EntryPoint = "PostMessage")]
    public static extern bool PostMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

    /// <summary>
    /// Blocks until the window procedure processes the message, then returns its result.
    /// </summary>
    [DllImport("USER32.DLL", EntryPoint = "SendMessage")]
    public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);
}
