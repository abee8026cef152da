using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Keys = System.Windows.Forms.Keys;

namespace AlignmentCreator.Others;

/// <summary>
/// Runs the registered action when one of the registered keys goes down: a keyboard hook on this
/// thread, installed by Register(keys) and removed by Unregister. The key it handles goes no further.
/// </summary>
public class HotkeyBinder : AlignmentCreator.Others.Hooks.IHookManager
{
    private const int WH_KEYBOARD = 2;

    private Action _action;
    private List<Keys> _keys = new List<Keys>();
    private IntPtr _hook = IntPtr.Zero;
    private HookProcedure _procedure;

    private delegate IntPtr HookProcedure(int code, IntPtr wParam, IntPtr lParam);

    public void Register(Action action) => _action = action;

    public void Register(List<Keys> keys)
    {
        _keys = keys?.ToList() ?? new List<Keys>();
        Register();
    }

    public void Register()
    {
        Unregister();
        _procedure = OnKey;
#pragma warning disable CS0618
        _hook = SetWindowsHookEx(WH_KEYBOARD, _procedure, IntPtr.Zero, (uint)AppDomain.GetCurrentThreadId());
#pragma warning restore CS0618
    }

    public void Unregister()
    {
        if (_hook != IntPtr.Zero)
            UnhookWindowsHookEx(_hook);
        _hook = IntPtr.Zero;
    }

    /// <summary>
    /// A key-down (bit 31 of lParam clear) of a registered key runs the action.
    /// </summary>
    internal bool HandleKey(Keys key, bool isKeyDown)
    {
        if (!isKeyDown || !_keys.Contains(key))
            return false;
        _action?.Invoke();
        return true;
    }

    private IntPtr OnKey(int code, IntPtr wParam, IntPtr lParam)
    {
        if (code >= 0 && HandleKey((Keys)wParam.ToInt32(), (lParam.ToInt64() & 0x80000000) == 0))
            return (IntPtr)1;
        return CallNextHookEx(_hook, code, wParam, lParam);
    }

    [DllImport("User32.dll")]
    private static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);

    [DllImport("User32.dll", EntryPoint = "SetWindowsHookExW")]
    private static extern IntPtr SetWindowsHookEx(int hookId, HookProcedure procedure, IntPtr module, uint threadId);

    [DllImport("User32.dll")]
    private static extern bool UnhookWindowsHookEx(IntPtr hook);
}
