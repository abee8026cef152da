using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>
/// Listens to the keys pressed on the thread of the host's main window (a keyboard hook) and hands
/// each pressed key's code to the handlers added.
/// </summary>
internal sealed class PluginHost : IMapReference
{
    private const int WhKeyboard = 2;
    /// <summary>
    /// Bit 31 of a keyboard hook's lParam is set while a key is released.
    /// </summary>
    private const long KeyReleased = 0x80000000;

    private delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

    [DllImport("User32.dll", EntryPoint = "SetWindowsHookExW")]
    private static extern IntPtr SetWindowsHookEx(int idHook, HookProc proc, IntPtr module, uint threadId);

    [DllImport("User32.dll")]
    private static extern bool UnhookWindowsHookEx(IntPtr hook);

    [DllImport("User32.dll")]
    private static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);

    [DllImport("User32.dll")]
    private static extern uint GetWindowThreadProcessId(IntPtr window, out uint processId);

    private readonly List<Action<int>> _handlers = new List<Action<int>>();
    private HookProc _proc;
    private IntPtr _hook = IntPtr.Zero;

    public IntPtr MainHandle { get; set; }

    /// <summary>
    /// Hooks the keyboard of the main window's thread; a second call keeps the first hook.
    /// </summary>
    public void Initialize()
    {
        if (_hook != IntPtr.Zero) return;
        // The delegate is kept in a field, or the collector would free it while the hook still calls it.
        _proc = OnKeyboard;
        _hook = SetWindowsHookEx(WhKeyboard, _proc, IntPtr.Zero, GetWindowThreadProcessId(MainHandle, out _));
    }

    private IntPtr OnKeyboard(int code, IntPtr wParam, IntPtr lParam)
    {
        if (code >= 0 && ((long)lParam & KeyReleased) == 0)
            RaiseKeyDown((int)wParam);
        return CallNextHookEx(_hook, code, wParam, lParam);
    }

    /// <summary>
    /// A handler may remove itself or add others while the key is handed on.
    /// </summary>
    internal void RaiseKeyDown(int key)
    {
        foreach (var handler in _handlers.ToList())
            handler(key);
    }

    public void OnKeyDownEventHandler(Action<int> handler) => _handlers.Add(handler);

    public void RemoveKeyDownEventHandler(Action<int> handler) => _handlers.Remove(handler);

    public void Close()
    {
        if (_hook == IntPtr.Zero) return;
        UnhookWindowsHookEx(_hook);
        _hook = IntPtr.Zero;
    }

    public void Cleanup() => _handlers.Clear();
}
