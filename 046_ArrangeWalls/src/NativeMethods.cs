/*
 * Declares user32 entry points for posting window messages, synthesizing mouse and keyboard input,
 * reading key state, and getting, setting, enabling and restyling windows. Public static fields
 * hold window handles plus the numeric flag and message values passed to these calls.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Win32 API の呼び出し
/// </summary>
internal static class NativeMethods
{
    [DllImport("user32.dll", EntryPoint = "PostMessage")]
    public static extern bool PostMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

    [DllImport("user32.dll", EntryPoint = "GetAsyncKeyState")]
    private static extern short GetAsyncKeyState(int key);

    [DllImport("user32.dll", EntryPoint = "mouse_event")]
    public static extern void MouseEvent(int flags, int dx, int dy, int data, int extraInfo);

    /// <summary>
    /// Because SetLastError is true, Marshal.GetLastWin32Error is meaningful right after this call.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
    public static extern void KeyboardEvent(int virtualKey, byte scanCode, uint flags, int extraInfo);

    [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
    public static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
    public static extern int GetWindowLong(IntPtr hWnd, int index);

    [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
    public static extern int SetWindowLong(IntPtr hWnd, int index, int newValue);

    [DllImport("user32.dll", EntryPoint = "EnableWindow", SetLastError = true)]
    public static extern bool EnableWindow(IntPtr hWnd, bool enable);

    /// <summary>
    /// These handles are mutable shared statics, so whichever caller wrote last decides what others
    /// read.
    /// </summary>
    public static int? LastHandle = default(int?);
    public static int? PreviousHandle = default(int?);
    public static int OptionFour = 4;
    public static int OptionOne = 1;
    public static int OptionSixteen = 16;
    public static int OptionSeventeen = 17;
    public static int OptionNine = 9;
    public static uint NoFlags = 0u;
    public static uint FlagTwo = 2u;
    public static int KeyDownMessage = 256;
    public static int KeyUpMessage = 257;
}
