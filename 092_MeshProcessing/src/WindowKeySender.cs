/*
 * Sends Escape key input to the Revit main window through Win32 calls. CaptureWindowHandle must
 * run first, so that SendEscape has a handle to post to. SendEscape posts a WM_KEYDOWN message to
 * that window. SendEscapeKeys instead simulates a system-wide press and release.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;

internal static class WindowKeySender
{
    private const uint WmKeyDown = 0x0100;
    private const byte VkEscape = 0x1B;
    private const int KeyEventKeyUp = 0x0002;

    /// <summary>
    /// Stays zero until CaptureWindowHandle runs.
    /// </summary>
    private static IntPtr mainWindowHandle = IntPtr.Zero;

    [DllImport("user32.dll", EntryPoint = "PostMessage")]
    private static extern bool PostMessage(IntPtr windowHandle, uint message, int wParam, int lParam);

    [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
    private static extern void KeyboardEvent(byte virtualKey, byte scanCode, int flags, int extraInfo);

    [STAThread]
    public static void CaptureWindowHandle(UIApplication application)
    {
        mainWindowHandle = application.MainWindowHandle;
    }

    public static void SendEscape()
    {
        PostMessage(mainWindowHandle, WmKeyDown, VkEscape, 0);
    }

    public static void SendEscapeKeys()
    {
        KeyboardEvent(VkEscape, 0, 0, 0);
        // The second call with the key-up flag releases the key pressed by the first.
        KeyboardEvent(VkEscape, 0, KeyEventKeyUp, 0);
    }
}
