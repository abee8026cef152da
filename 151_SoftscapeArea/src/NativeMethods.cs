namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal static partial class NativeMethods
{
    /// <summary>
    /// Window helpers that post messages, synthesise keys and bring windows to the front.
    /// </summary>
    private static IWin32Window revit_window;

    [DllImport("USER32.DLL", EntryPoint = "PostMessage")]
    private static extern bool PostMessage(IntPtr hWnd, uint Msg, uint wParam, uint lParam);

    [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
    private static extern void KeybdEvent(
        byte bVk, //Virtual Key map code
        byte bScan, //Hardware key map code
        int dwFlags, //Options
        int dwExtraInfo //additional key information
    );
    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    private static int firstKeyCode = 20;

    private static int secondKeyCode = 0x38;
}
