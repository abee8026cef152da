using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// sends the escape key to the revit main window
/// </summary>
internal sealed class WindowKeySender : IRefresher
{
    private const uint WmKeyDown = 0x0100;
    private const byte VkEscape = 0x1B;
    private const int KeyEventFKeyUp = 0x0002;

    [DllImport("user32.dll", EntryPoint = "PostMessage")]
    private static extern bool PostMessage(IntPtr windowHandle, uint message, int wParam, int lParam);

    [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
    private static extern void KeybdEvent(byte virtualKey, byte scanCode, int flags, int extraInfo);

    private static IntPtr _mainWindowHandle = IntPtr.Zero;

    [STAThread]
    public void CaptureMainWindow(UIApplication uiApplication)
    {
        _mainWindowHandle = uiApplication.MainWindowHandle;
    }

    /// <summary>
    /// The message is posted asynchronously to the captured window. Until CaptureMainWindow has
    /// run, the handle is zero.
    /// </summary>
    public void PostEscape()
    {
        PostMessage(_mainWindowHandle, WmKeyDown, VkEscape, 0);
    }

    /// <summary>
    /// This synthesizes a full key press, down then up, to whichever window has focus.
    /// </summary>
    public void SendEscapeKey()
    {
        KeybdEvent(VkEscape, 0, 0, 0);
        KeybdEvent(VkEscape, 0, KeyEventFKeyUp, 0);
    }
}
