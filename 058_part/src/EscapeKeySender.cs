/*
 * Sends Escape to Revit through user32 in one of two ways: a WM_KEYDOWN message posted to the
 * stored main window, or a simulated key press and release.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;

internal sealed class EscapeKeySender : IEscapeKeySender
{
    private const uint WmKeyDown = 0x0100;
    private const int VkEscape = 0x1B;
    private const int KeyEventFKeyUp = 0x0002;

    [DllImport("user32.dll", EntryPoint = "PostMessage")]
    private static extern bool _PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

    [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
    private static extern void _KeybdEvent(byte virtualKey, byte scanCode, int flags, int extraInfo);

    /// <summary>
    /// The field is static, so a handle captured by one instance serves all of them. It stays zero
    /// until CaptureMainWindow runs.
    /// </summary>
    private static IntPtr _mainWindowHandle = IntPtr.Zero;

    #region Public methods

    [STAThread]
    public void CaptureMainWindow(UIApplication uiApplication)
    {
        _mainWindowHandle = uiApplication.MainWindowHandle;
    }

    public void PostEscapeMessage()
    {
        _PostMessage(_mainWindowHandle, WmKeyDown, VkEscape, 0);
    }

    public void PressEscapeKey()
    {
        _KeybdEvent(VkEscape, 0, 0, 0);
        // The key-up flag releases the key pressed on the line above.
        _KeybdEvent(VkEscape, 0, KeyEventFKeyUp, 0);
    }

    #endregion
}
