using System;
using System.Runtime.InteropServices;

/// <summary>
/// The Windows hook calls that MouseHook makes besides SetWindowsHookEx: the module handle it is
/// installed for, passing a message on to the next hook, and removing the hook.
/// </summary>
internal static class MouseHookNativeMethods
{
    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern IntPtr GetModuleHandle(string lpModuleName);

    [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool UnhookWindowsHookEx(IntPtr hhk);

    internal static IntPtr ModuleHandle(string moduleName) => GetModuleHandle(moduleName);

    internal static IntPtr CallNextHook(IntPtr hookHandle, int nCode, IntPtr wParam, IntPtr lParam) => CallNextHookEx(hookHandle, nCode, wParam, lParam);

    internal static bool Unhook(IntPtr hookHandle) => UnhookWindowsHookEx(hookHandle);
}
