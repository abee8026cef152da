using System;
using System.Runtime.InteropServices;

/// <summary>
/// The keyboard state and the Windows calls behind the session's hooks.
/// </summary>
internal static class InputState
{
    public const byte ControlKey = 0x11;
    public const byte EscapeKey = 0x1B;
    public const int InterceptedKey = 0x09;
    public const uint KeyEventFlag = 0x0002;
    public const int KeyDownMessage = 0x0100;
    public const byte ShiftKey = 0x10;

    [DllImport("user32.dll")]
    public static extern nint CallNextHookEx(nint hookHandle, int nCode, nint wParam, nint lParam);

    [DllImport("user32.dll")]
    private static extern short GetAsyncKeyState(int key);

    [DllImport("user32.dll")]
    public static extern nint GetForegroundWindow();

    [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
    public static extern nint GetModuleHandle(string moduleName);

    [DllImport("user32.dll")]
    public static extern uint GetWindowThreadProcessId(nint windowHandle, out uint processId);

    public static bool IsControlPressed() => (GetAsyncKeyState(ControlKey) & 0x8000) != 0;

    public static bool IsShiftPressed() => (GetAsyncKeyState(ShiftKey) & 0x8000) != 0;

    [DllImport("user32.dll")]
    private static extern void keybd_event(byte key, byte scan, uint flags, UIntPtr extraInfo);

    public static void SendKeyEvent(byte key, byte scan, uint flags, int extraInfo) => keybd_event(key, scan, flags, (UIntPtr)extraInfo);

    /// <summary>
    /// Sends Escape: the given number of presses, then of releases.
    /// </summary>
    public static void SendKeyEvent(int presses, int releases)
    {
        for (int i = 0; i < presses; i++)
            SendKeyEvent(EscapeKey, 0, 0, 0);
        for (int i = 0; i < releases; i++)
            SendKeyEvent(EscapeKey, 0, KeyEventFlag, 0);
    }

    [DllImport("user32.dll", SetLastError = true)]
    public static extern nint SetWindowsHookEx(int hookId, HookProcedure procedure, nint module, uint threadId);

    [DllImport("user32.dll")]
    public static extern bool UnhookWindowsHookEx(nint hookHandle);

    public delegate nint HookProcedure(int nCode, nint wParam, nint lParam);
}
