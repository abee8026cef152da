namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;

/// <summary>
/// Sends Escape to the main window, either as a posted key-down message or as a synthetic key
/// press.
/// </summary>
internal class EscapeKeySender : CommandBase
{
    [DllImport("user32.dll", EntryPoint = "PostMessage")]
    private static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

    [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
    private static extern void KeybdEvent(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

    private static IntPtr mainWindowHandle = IntPtr.Zero;

    [STAThread]
    public void CaptureMainWindowHandle(Autodesk.Revit.UI.UIApplication uiapp)
    {
        // Must run before SendEscape; until then the handle is zero.
        mainWindowHandle = uiapp.MainWindowHandle;
    }

    //send esc using windows message
    public void SendEscape()
    {
        PostMessage(mainWindowHandle, 0x0100, 0x1B, 0);
    }

    //send esc using keyboard event
    public void SendEscapeKeystrokes()
    {
        KeybdEvent(0x1B, 0, 0, 0);
        // Flag 0x0002 marks key release, so the two calls make one full press.
        KeybdEvent(0x1B, 0, 0x0002, 0);
    }
}
