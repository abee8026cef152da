namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;

/// <summary>
/// Ends a drag in the outline editor (RequestController.DragLoopEdges), whose picks only follow the
/// cursor: a low-level mouse hook posts Escape to the host's main window when the left button is
/// pressed (or, registered with onButtonUp, released), which cancels the running pick.
/// </summary>
internal sealed class MouseHookService
{
    private const int WH_MOUSE_LL = 14;
    private const int WM_LBUTTONDOWN = 0x0201;
    private const int WM_LBUTTONUP = 0x0202;

    private delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool UnhookWindowsHookEx(IntPtr hhk);

    [DllImport("user32.dll")]
    private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("kernel32.dll")]
    private static extern IntPtr GetModuleHandle(string lpModuleName);

    // Kept in a field: the hook calls it back until it is removed.
    private HookProc hookProc;
    private IntPtr hook = IntPtr.Zero;
    private readonly EscapeKeySender escapeKeySender = new EscapeKeySender();
    private int endMessage;

    public void Register(UIApplication uiApplication, bool onButtonUp)
    {
        escapeKeySender.CaptureMainWindowHandle(uiApplication);
        endMessage = onButtonUp ? WM_LBUTTONUP : WM_LBUTTONDOWN;
        hookProc = OnMouse;
        hook = SetWindowsHookEx(WH_MOUSE_LL, hookProc, GetModuleHandle(null), 0);
    }

    public void Unregister()
    {
        if (hook != IntPtr.Zero)
        {
            UnhookWindowsHookEx(hook);
            hook = IntPtr.Zero;
        }
    }

    private IntPtr OnMouse(int code, IntPtr wParam, IntPtr lParam)
    {
        if (code >= 0 && wParam.ToInt32() == endMessage)
        {
            escapeKeySender.SendEscape();
        }
        return CallNextHookEx(hook, code, wParam, lParam);
    }
}
